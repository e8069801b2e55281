using System.Collections.Generic;

namespace obveLin.Models;

/// <summary>
/// What the new-mount wizard collects from page to page.
/// </summary>
public class NewMountPayLoad
{
    public QuaronexMount Mount { get; set; } = new();
    public List<ProviderBucketPairs> SelectedProviderPairs { get; set; } = [];
}
