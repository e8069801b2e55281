/*
 * Names the request kinds of the print server: lifecycle steps, Process-prefixed notifications,
 * and configuration and printer commands. Every member carries the PrintServerRequestType
 * attribute. Uninitialize, Terminate and the configuration and printer commands pass true. None,
 * Initialize, Stop and the Process members use the parameterless form.
 */
namespace BrisaLio.TPS.PrintServer
{
    public enum PrintServerRequestType
    {
        /// <summary>
        /// None is the first member, so it has value 0 and is what default(PrintServerRequestType)
        /// yields. Adding members anywhere but the end changes the numeric values of the members
        /// after them.
        /// </summary>
        [PrintServerRequestType()]
        None,

        [PrintServerRequestType()]
        Initialize,

        [PrintServerRequestType(true)]
        Uninitialize,

        [PrintServerRequestType()]
        Stop,

        [PrintServerRequestType()]
        ProcessInitializeResult,

        [PrintServerRequestType()]
        ProcessUsbDeviceNotifyEvent,

        [PrintServerRequestType()]
        ProcessInternalPingResults,

        [PrintServerRequestType()]
        ProcessOnInternalPrinterStatusChanged,

        [PrintServerRequestType()]
        ProcessOnPrinterStatusChanged,

        [PrintServerRequestType()]
        ProcessOnPrintReceipt,

        [PrintServerRequestType()]
        ProcessOnPrintTag,

        [PrintServerRequestType()]
        ProcessOnUncaughtException,

        [PrintServerRequestType(true)]
        ConfigurePrinter,

        [PrintServerRequestType(true)]
        UnconfigurePrinter,

        [PrintServerRequestType(true)]
        GetConfiguredPrinters,

        [PrintServerRequestType(true)]
        GetUnconfiguredUsbPrinters,

        [PrintServerRequestType(true)]
        PingTagPrinter,

        [PrintServerRequestType(true)]
        PrintTag,

        [PrintServerRequestType(true)]
        StopTagPrinter,

        [PrintServerRequestType(true)]
        PingReceiptPrinter,

        [PrintServerRequestType(true)]
        PrintReceipt,

        [PrintServerRequestType(true)]
        StopReceiptPrinter,

        [PrintServerRequestType(true)]
        AutoSenseTagPrinter,

        [PrintServerRequestType(true)]
        ResetTagPrinter,

        [PrintServerRequestType(true)]
        FactoryResetTagPrinter,

        [PrintServerRequestType(true)]
        SetSpeedTagPrinter,

        [PrintServerRequestType(true)]
        SetDensityTagPrinter,

        [PrintServerRequestType(true)]
        Terminate
    }
}
