namespace Telbenix.SystemData.Enums
{
    /// <summary>
    /// Windows build numbers
    /// </summary>
    public enum OSBuilder
    {
        Win8 = 9200
    }
}
