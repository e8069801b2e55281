/*
 * Certificate algorithm kinds that CertificateDTO serializes by member name, so renaming a member
 * changes the JSON value.
 */
namespace TA.OS.PerformCommands.Abstractions.Models;

public enum CertType
{
    Gost2001 = 0,
    Gost2012_256Bytes = 1,
    Gost2012_512Bytes = 2
}
