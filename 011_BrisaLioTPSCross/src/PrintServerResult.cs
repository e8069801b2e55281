namespace BrisaLio.TPS.Cross {
    /// <summary>
    /// Overall outcome of a print server request.
    /// </summary>
    public enum PrintServerResult {
        Success,
        Failure,
        SuccessWithErrors,
        TimeOut,
        SystemFailure,
        // The same results under the names their callers use.
        Fail = Failure,
        OK = Success,
        SUCCESS = Success,
        Ok = Success,
        Timeout = TimeOut,
        FailureTimeout = TimeOut,
        PartialFailure = SuccessWithErrors
    }
}
