/*
 * Two-member enum that tells a Header command from a Tag command; Header, at value 0, is the
 * default.
 */
using BrisaLio.TPS.Common.Configuration;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.PrintServer.TagPrinters
{
    internal enum CommandType
    {
        Header,
        Tag
    }
}
