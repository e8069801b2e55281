namespace obveLin.Models;

/// <summary>
/// A configuration file format with a version number; GetVersion gives the version the type reads.
/// </summary>
public interface IVersionedConfig
{
    int Version { get; }
    static abstract int GetVersion();
}

/// <summary>
/// A configuration format that is filled from the format one version before it.
/// </summary>
public interface IUpgradableConfig<in TPrevious> where TPrevious : IVersionedConfig
{
    void UpgradeFromPreviousVersion(TPrevious previousConfig);
}
