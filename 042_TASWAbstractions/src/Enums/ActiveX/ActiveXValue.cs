/*
 * Named numeric values that IActiveXService reads and writes for ActiveX-related settings.
 */
namespace TA.SW.Abstractions.Enums.ActiveX
{
    public enum ActiveXValue
    {
        Enable = 0x0000,
        Prompt = 0x0001,
        Disable = 0x0003,
        Approved = 0x10000
    }
}
