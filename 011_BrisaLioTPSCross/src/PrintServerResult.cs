namespace BrisaLio.TPS.Cross {
    /// <summary>
    /// Overall outcome of a print server request.
    /// </summary>
    public enum PrintServerResult {
        Success,
        Failure,
        SuccessWithErrors,
        TimeOut
    }
}
