using Microsoft.Extensions.DependencyInjection;
using QuataVik.Services;
using QuataVik.Services.Abstractions;

namespace QuataVik.Tests;

/// <summary>Discovery of an imaging program's data folder on this machine.</summary>
public sealed class FolderDiscoveryTests
{
    [Fact]
    public void A_VixWin_data_folder_in_the_home_folder_is_found_by_its_images()
    {
        var data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "VXDATA");
        Assert.False(Directory.Exists(data), "the test makes (and removes) ~/VXDATA");
        Directory.CreateDirectory(data);
        try
        {
            File.WriteAllBytes(Path.Combine(data, "0000012301.tif"), [0x49, 0x49, 0x2A, 0x00]);
            File.WriteAllText(Path.Combine(data, "PATS.DBF"), "patients");
            var locator = new ServiceCollection().AddTorterexServices().BuildServiceProvider().GetRequiredService<IRvgDataFolderLocator>();

            var candidate = Assert.Single(locator.DiscoverForVendor("vixwin-standalone"), found => found.Path.TrimEnd('/') == data);

            Assert.True(candidate.IsExactMatch);
            Assert.Contains("marker FileExtension \".tif\"", candidate.Evidence);

            // Without its images (a required marker) the folder is no match of the program.
            File.Delete(Path.Combine(data, "0000012301.tif"));
            Assert.False(Assert.Single(locator.DiscoverForVendor("vixwin-standalone"), found => found.Path.TrimEnd('/') == data).IsExactMatch);
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }
}
