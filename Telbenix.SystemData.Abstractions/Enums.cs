namespace Telbenix.SystemData.Abstractions.Enums
{
    /// <summary>
    /// Хранилища сертификатов текущего пользователя; имя члена — имя хранилища
    /// </summary>
    public enum StorageType
    {
        My = 0,
        AddressBook = 1,
        Root = 2,
        CA = 3
    }

    public enum SystemType
    {
        Windows = 0,
        Linux = 1,
        OSX = 2
    }

    /// <summary>
    /// Режим совместимости, в котором запущено приложение
    /// </summary>
    public enum CompatibilityMode
    {
        None = 0
    }

    /// <summary>
    /// Где установлена программа
    /// </summary>
    public enum InstallIn
    {
        Software = 0
    }

    public enum RealTimeStatus
    {
        None = 0,
        SignatureChecker = 1,
        RealTimeProcessEnable = 2,
        RealTimeProcessDisable = 3,
        Undefined = 4
    }

    public enum SignatureStatus
    {
        SignaturesNotUpdated = 0,
        SignaturesOutOfDate = 1,
        Undefined = 2
    }
}
