/*
 * Passes each kind of process-info record to the matching ExFunc.ParseData overload. The main
 * data, XML set and process info go by reference, so the parser can update them in place. Each
 * method returns the parser's bool unchanged. The CSSZ variant differs in that it checks its XML
 * set before parsing.
 */
using QuataVik.Legacy;
using QuataVik.Models.Dto;
using QuataVik.Services.Abstractions;

namespace QuataVik.Services.Legacy;

internal sealed class LegacyDataParserService : ILegacyDataParserService
{
    public bool TryParseDevice(
        ExFunc exFunc,
        ref Data mainData,
        ref XmlData xmlSet,
        ref DeviceProcessInfo processInfo)
    {
        return exFunc.ParseData(ref mainData, ref xmlSet, ref processInfo);
    }

    public bool TryParseSign(
        ExFunc exFunc,
        ref Data mainData,
        ref XmlData xmlSet,
        ref SignProcessInfo processInfo)
    {
        return exFunc.ParseData(ref mainData, ref xmlSet, ref processInfo);
    }

    public bool TryParsePrescription(
        ExFunc exFunc,
        ref Data mainData,
        ref XmlData xmlSet,
        ref PrescriptionProcessInfo processInfo)
    {
        return exFunc.ParseData(ref mainData, ref xmlSet, ref processInfo);
    }

    public bool TryParseEpoukaz(
        ExFunc exFunc,
        ref Data mainData,
        ref XmlData xmlSet,
        ref EpoukazProcessInfo processInfo)
    {
        return exFunc.ParseData(ref mainData, ref xmlSet, ref processInfo);
    }

    public bool TryParsePayment(
        ExFunc exFunc,
        ref Data mainData,
        ref XmlData xmlSet,
        ref PaymentProcessInfo processInfo)
    {
        return exFunc.ParseData(ref mainData, ref xmlSet, ref processInfo);
    }

    public bool TryParsePos(
        ExFunc exFunc,
        ref Data mainData,
        ref XmlData xmlSet,
        ref PosProcessInfo processInfo)
    {
        return exFunc.ParseData(ref mainData, ref xmlSet, ref processInfo);
    }

    public bool TryParseCssz(
        ExFunc exFunc,
        ref Data mainData,
        ref XmlData xmlSet,
        ref CSSZePodaniProcessInfo processInfo)
    {
        // A null XML set returns false at once, so ParseData is never called without one.
        if (xmlSet is null)
            return false;

        // The reference is copied into a local and that local is passed by ref. If ParseData
        // reassigns it, only the local changes and the caller's xmlSet keeps the reference it
        // passed in.
        var xmlSetReference = xmlSet;
        return exFunc.ParseData(ref mainData, ref xmlSetReference, ref processInfo);
    }
}
