/*
 * Success-or-failure outcome whose private setters fix its values once built; outside subclasses,
 * only Ok and Fail can create one.
 */
using System;

namespace ZenbeTra.Models.Results;

public class Result
{
    public bool Success { get; private set; }
    public string Message { get; private set; }
    public Exception Exception { get; private set; }
    
    protected Result(bool success, string message, Exception exception = null)
    {
        Success = success;
        Message = message;
        Exception = exception;
    }

    /// <summary>
    /// Ok falls back to a generic message; Exception stays null unless Fail is given one.
    /// </summary>
    public static Result Ok(string message = "Operation completed successfully.") => new (true, message);
    public static Result Fail(string message, Exception exception = null) => new (false, message, exception);
}
