namespace QuataVik.Services.Runtime;

/// <summary>
/// Uniform success/error envelope for service calls that otherwise would throw
/// (or, worse, require the caller to parse a return-value integer). Keeps the
/// code shape explicit so UI and legacy code can be migrated independently.
/// </summary>
internal readonly record struct OperationResult(
    bool Success,
    string? Code = null,
    string? Message = null)
{
    /// <summary>Convenience alias so callers can phrase "if (!result.Success)".</summary>
    public string? Error => Message;

    /// <summary>
    /// Success always leaves Message null, so Error is null on success.
    /// </summary>
    public static OperationResult Ok(string code = "OK") => new(true, code, null);

    /// <summary>
    /// A null or whitespace message is replaced by the code. For example, Fail("TIMEOUT", " ")
    /// gives Message "TIMEOUT".
    /// </summary>
    public static OperationResult Fail(string code, string? message = null)
        => new(false, code, string.IsNullOrWhiteSpace(message) ? code : message);

    /// <summary>
    /// Fail("x") binds here rather than to the two-parameter overload, because C# prefers the
    /// candidate needing no default arguments. A lone string is therefore a message under code
    /// "ERROR".
    /// </summary>
    public static OperationResult Fail(string message) => Fail("ERROR", message);

    public static OperationResult FromBool(bool success, string codeIfFalse, string? messageIfFalse = null, string successCode = "OK")
        => success ? Ok(successCode) : Fail(codeIfFalse, messageIfFalse);
}

/// <summary>Generic variant when a service returns a value alongside the status.</summary>
internal readonly record struct OperationResult<T>(
    bool Success,
    string? Code,
    string? Message,
    T? Value)
{
    public static OperationResult<T> Ok(T value, string code = "OK")
        => new(true, code, null, value);

    /// <summary>
    /// Value is default on failure, so check Success before reading it.
    /// </summary>
    public static OperationResult<T> Fail(string code, string? message = null)
        => new(false, code, string.IsNullOrWhiteSpace(message) ? code : message, default);
}
