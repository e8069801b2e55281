namespace Transport.Interfaces.Enums
{
    /// <summary>
    /// Where a PIN request is answered. The short names are the same values under the names
    /// some callers use: Normal is the client over the web socket, Ui the agent's own window.
    /// </summary>
    public enum ProcessingType
    {
        StandardLowerFrontEnd,
        StandardUi,
        Normal = StandardLowerFrontEnd,
        Ui = StandardUi
    }
}
