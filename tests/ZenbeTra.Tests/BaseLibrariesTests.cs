using System.Globalization;
using System.Security.Cryptography;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using ZenbeTra.Converters;
using ZenbeTra.Converters.Exceptions;
using ZenbeTra.Core.Utils;
using ZenbeTra.Cryptography;
using ZenbeTra.Data;
using ZenbeTra.Models;
using ZenbeTra.Models.Enums;
using ZenbeTra.Services.Navigation;

[assembly: AvaloniaTestApplication(typeof(ZenbeTra.Tests.TestApp))]
// Headless tests share one UI dispatcher; a plain test touching it while a headless one sets it up leaves it unable to run frames.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZenbeTra.Tests;

public class TestApp : Application
{
    public override void RegisterServices()
    {
        // A desktop host's lifetime: the video grid's overlay looks up the main window through it.
        ApplicationLifetime ??= new Avalonia.Controls.ApplicationLifetimes.ClassicDesktopStyleApplicationLifetime();
        base.RegisterServices();
    }

    public override void Initialize()
    {
        Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
        Resources.MergedDictionaries.Add(new Avalonia.Markup.Xaml.Styling.ResourceInclude(new Uri("avares://ZenbeTra.Tests"))
        {
            Source = new Uri("avares://ZenbeTra.Dialogs/src/Themes/Dialogs.axaml")
        });
        Resources.MergedDictionaries.Add(new Avalonia.Markup.Xaml.Styling.ResourceInclude(new Uri("avares://ZenbeTra.Tests"))
        {
            Source = new Uri("avares://ZenbeTra.Controls/src/Themes/Theme.axaml")
        });
    }

    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<TestApp>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
}

public class DataSizeTests
{
    [Fact]
    public void ParsesUnitsAndFormatsWithTheBestUnit()
    {
        var size = DataSize.Parse("1.5 MB");
        Assert.Equal(1572864, size.Bytes);
        Assert.Equal("1.50 Mbps", size.ToString("A", CultureInfo.InvariantCulture));
        Assert.Equal("1.5", size.ToString("M1*", CultureInfo.InvariantCulture));
        Assert.Equal("1,024.00 Kbps", new DataSize(1048575).ToString("A", CultureInfo.InvariantCulture));
        Assert.Equal(41, DataSize.Parse("41").Bytes);
    }

    [Fact]
    public void RejectsTextWithoutSpaceOrWithUnknownUnit()
    {
        Assert.False(DataSize.TryParse("5MB", out _));
        Assert.False(DataSize.TryParse("5 XB", out _));
        Assert.False(DataSize.TryParse("41", true, out _));
        Assert.Throws<FormatException>(() => DataSize.Parse("five"));
        Assert.Throws<FormatException>(() => new DataSize(1).ToString("Q"));
    }

    [Fact]
    public void ArithmeticWorksOnByteCounts()
    {
        var kb = DataSize.Parse("2 KB");
        Assert.Equal(4096, (kb + kb).Bytes);
        Assert.Equal(0, (kb - kb).Bytes);
        Assert.Equal(4194304, (kb * kb).Bytes);
        Assert.Equal(2, (new DataSize(5) / new DataSize(2)).Bytes);
        Assert.True(kb > new DataSize(2047));
        Assert.Throws<DivideByZeroException>(() => kb / new DataSize(0));
    }
}

public class CryptographyTests
{
    private static readonly byte[] Salt = Guid.NewGuid().ToByteArray();

    [Fact]
    public void EncryptDecryptRoundTrip()
    {
        var password = "secret"u8.ToArray();
        var encrypted = CryptographyHelper.EncryptString(Salt, password, "camera admin");
        Assert.Equal("camera admin", CryptographyHelper.DecryptString(Salt, password, encrypted));
        // A fresh IV each time: the same text encrypts differently.
        Assert.NotEqual(encrypted, CryptographyHelper.EncryptString(Salt, password, "camera admin"));
        Assert.Null(CryptographyHelper.Encrypt(Salt, password, null));
    }

    [Fact]
    public void WrongPasswordDoesNotGiveThePlainText()
    {
        var data = "camera admin"u8.ToArray();
        var encrypted = CryptographyHelper.Encrypt(Salt, "secret"u8.ToArray(), data);
        byte[] result = null;
        try
        {
            result = CryptographyHelper.Decrypt(Salt, "other"u8.ToArray(), encrypted);
        }
        catch (CryptographicException)
        {
        }
        Assert.NotEqual(data, result);
    }

    [Fact]
    public void CryptoStringKeepsItsValueAndClears()
    {
        CryptoString value = "p@ss";
        Assert.Equal("p@ss", (string)value);
        value.Update("other");
        Assert.Equal("other", value.ToString());
        value.Clear();
        Assert.Null(value.ToString());
        Assert.Null(new CryptoString().ToString());
    }
}

public class ConverterTests
{
    private static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

    [Fact]
    public void EnumConvertersCheckTheButtonValueAndWriteItBack()
    {
        var converter = new LogLevelToBoolConverter();
        Assert.Equal(true, converter.Convert(LogLevel.Info, typeof(bool), LogLevel.Info, Culture));
        Assert.Equal(false, converter.Convert(LogLevel.Info, typeof(bool), LogLevel.Error, Culture));
        Assert.Equal(LogLevel.Error, converter.ConvertBack(true, typeof(LogLevel), LogLevel.Error, Culture));
        // Unchecking writes back the last value that matched.
        Assert.Equal(LogLevel.Info, converter.ConvertBack(false, typeof(LogLevel), LogLevel.Error, Culture));

        Assert.Equal(true, new EnumEqualsConverter().Convert(ComponentStatus.SearchingVideo, typeof(bool), "SearchingVideo", Culture));
        Assert.Equal(true, new AspectRatioToBoolConverter().Convert(AspectRatio.FullScreen, typeof(bool), AspectRatio.Fullscreen, Culture));
    }

    [Fact]
    public void GridCountConvertersShrinkAsTheGridGrows()
    {
        var font = new IntRangeConverter();
        Assert.Equal(18, font.Convert(1, typeof(int), null, Culture));
        Assert.Equal(14, font.Convert(16, typeof(int), null, Culture));
        Assert.Equal(10, font.Convert(64, typeof(int), null, Culture));
        Assert.Equal(18, font.Convert(25, typeof(int), null, Culture));

        var margin = new MarginConverter();
        Assert.Equal(new Thickness(8, 8, 0, 0), margin.Convert(1, typeof(Thickness), null, Culture));
        Assert.Equal(new Thickness(2, 2, 0, 0), margin.Convert(64, typeof(Thickness), null, Culture));
    }

    [Fact]
    public void TimeAndSizeConvertersFormat()
    {
        var time = new DateTimeToTimeConverter();
        Assert.Equal("14:05:09", time.Convert(new DateTime(2024, 1, 2, 14, 5, 9), typeof(string), null, Culture));
        Assert.Equal("02:00:00", time.Convert(TimeSpan.FromHours(26), typeof(string), null, Culture));
        Assert.Throws<InvalidConversionException>(() => time.Convert("x", typeof(string), null, Culture));

        var size = new FileLengthToStringConverter();
        Assert.Equal("512.00KB", size.Convert(524288L, typeof(string), null, Culture));
        Assert.Equal("1.50MB", size.Convert(1572864L, typeof(string), null, Culture));
    }

    [Fact]
    public void BoolConvertersCombineAndPick()
    {
        Assert.Equal(true, new AndMultiValueConverter().Convert(new List<object> { true, true }, typeof(bool), null, Culture));
        Assert.Equal(false, new AndMultiValueConverter().Convert(new List<object> { true, false }, typeof(bool), null, Culture));
        Assert.Equal(false, new InverseBoolConverter().Convert(true, typeof(bool), null, Culture));
        Assert.Equal("on", new ReturnsStringConverter().Convert(true, typeof(string), new object[] { "on", "off" }, Culture));
    }

    [Fact]
    public void CryptoStringConverterShowsAndEncryptsTheText()
    {
        var converter = new CryptoStringToStringConverter();
        var back = Assert.IsType<CryptoString>(converter.ConvertBack("typed", typeof(CryptoString), null, Culture));
        Assert.Equal("typed", converter.Convert(back, typeof(string), null, Culture));
    }
}

[Collection("LocalApplicationData")]
public class DbContextTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("zenbetra-db").FullName;
    private readonly string _oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

    public DbContextTests()
    {
        // LocalApplicationData follows XDG_DATA_HOME here, so the database lands in the temp folder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _folder);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _oldDataHome);
        SqliteConnection.ClearAllPools();
        Directory.Delete(_folder, true);
    }

    [Fact]
    public void CreatesReopensWithThePasswordAndRefusesAnotherOne()
    {
        using (var context = new ZenbeTraDbContext("right"))
        {
            context.Database.Migrate();
            context.Users.Add(new User { Name = "Local", Email = "", Type = UserType.Local, Credentials = new UserCredentials() });
            context.SaveChanges();
        }
        SqliteConnection.ClearAllPools();

        var file = Path.Combine(_folder, "Callazo ZenbeTra", "Database.db");
        Assert.True(File.Exists(file));
        // Encrypted: the file does not start with the plain SQLite header.
        Assert.NotEqual("SQLite format 3", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 15));

        using (var context = new ZenbeTraDbContext("right"))
        {
            context.Database.Migrate();
            Assert.Equal("Local", context.Users.Single().Name);
        }
        SqliteConnection.ClearAllPools();

        using (var context = new ZenbeTraDbContext("wrong"))
        {
            Assert.Throws<SqliteException>(() => context.Users.Count());
        }
    }
}

public class NavigationViewStackTests
{
    [AvaloniaFact]
    public void FocusActivatesTheTopWindowAndIgnoresBadIndexes()
    {
        var first = new Window { ShowActivated = false };
        var second = new Window { ShowActivated = false };
        int activations = 0;
        first.Activated += (_, _) => activations++;
        second.Activated += (_, _) => activations++;
        first.Show();
        second.Show();
        NavigationViewStack.Current.Add(first);
        NavigationViewStack.Current.Add(second);
        try
        {
            Assert.Same(second, NavigationViewStack.TopWindow);
            NavigationViewStack.Focus();
            Dispatcher.UIThread.RunJobs();
            Assert.True(second.IsActive);
            Assert.False(first.IsActive);
            Assert.Equal(1, activations);

            // An active window is not activated again; out-of-range indexes do nothing.
            NavigationViewStack.Focus();
            NavigationViewStack.Focus(5);
            NavigationViewStack.Focus(-2);
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(1, activations);

            NavigationViewStack.Focus(0);
            Dispatcher.UIThread.RunJobs();
            Assert.True(first.IsActive);
            Assert.Equal(2, activations);
        }
        finally
        {
            NavigationViewStack.Current.Clear();
            first.Close();
            second.Close();
        }
    }
}

public class ModelAndCoreTests
{
    [Fact]
    public void NextTimeClosestToStaysInAPartOrJumpsToTheNextOfThatStream()
    {
        var day = new DateTime(2024, 5, 1);
        var record = new VideoRecord
        {
            Parts = new[]
            {
                new RecordPart { StartTime = day.AddHours(1), EndTime = day.AddHours(2), StreamType = (int)StreamType.Main },
                new RecordPart { StartTime = day.AddHours(3), EndTime = day.AddHours(4), StreamType = (int)StreamType.Extra },
                new RecordPart { StartTime = day.AddHours(5), EndTime = day.AddHours(6), StreamType = (int)StreamType.Main }
            }
        };

        Assert.Equal(day.AddHours(1.5), record.GetNextTimeClosestTo(day.AddHours(1.5), StreamType.Main));
        Assert.Equal(day.AddHours(5), record.GetNextTimeClosestTo(day.AddHours(2.5), StreamType.Main));
        Assert.Equal(day.AddHours(3), record.GetNextTimeClosestTo(day.AddHours(2.5), StreamType.Extra));
        Assert.Equal(day.AddHours(7), record.GetNextTimeClosestTo(day.AddHours(7), StreamType.Main));
    }

    [Fact]
    public void LocalizerGivesTheEnglishTextOrTheKey()
    {
        Assert.Equal("Save", ZenbeTra.Localization.Localizer.Instance[ZenbeTra.Core.Constants.Localization.CommonSave]);
        Assert.Equal("No.Such.Key", ZenbeTra.Localization.Localizer.Instance["No.Such.Key"]);
    }
}
