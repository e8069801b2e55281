namespace ZenbeTra.Models.Results;

/// <summary>
/// Outcome of an operation with a value: a success holds the value, a failure the SDK error code
/// and its detail.
/// </summary>
public class Result<T>
{
    public bool IsSuccess { get; private init; }
    public T Value { get; private init; }
    public int ErrorCode { get; private init; }
    public object Error { get; private init; }

    public static Result<T> Success(T value) => new() { IsSuccess = true, Value = value };

    public static Result<T> Failure(int errorCode, object error = null) => new() { ErrorCode = errorCode, Error = error };

    public static implicit operator Result<T>(T value) => Success(value);
}
