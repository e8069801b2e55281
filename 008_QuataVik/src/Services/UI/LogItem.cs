/*
 * Declares a four-value log severity enum and string keys for service UI areas; both are plain
 * values with no behavior.
 */
using Avalonia;
using Avalonia.Media;
using ReactiveUI;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.UI;

/// <summary>
/// Internal, so only this assembly can use it; values run from Neutral as 0 to End as 3.
/// </summary>
internal enum LogItemSeverity
{
    Neutral,
    Success,
    Error,
    End
}

public static class ServiceUiKeys
{
    public const string Startup = "Startup";
    public const string PaymentFunc = "PaymentFunc";
    public const string EpoukazFunc = "EpoukazFunc";
    public const string FiskalProFunc = "FiskalProFunc";
    public const string PrescriptionFunc = "PrescriptionFunc";
    public const string SignFunc = "SignFunc";
    public const string EpoukazNewService = "EpoukazNewService";
}
