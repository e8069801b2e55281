/*
 * Result of a signature check: the signers found and an optional signing time. Dispose disposes
 * every signer, so Signers must not be null at that point.
 */
using System;
using System.Collections.Generic;
using IxdeTro.Interface.Data.CheckSignDto;

namespace IxdeTro.Model;

internal class VerifyResult : IVerifyResult
{
    public VerifyResult(IEnumerable<ISigner> signers, DateTime? signTime = null)
    {
        Signers = signers;
        SignTime = signTime;
    }

    public IEnumerable<ISigner> Signers { get; }

    public DateTime? SignTime { get; }

    public void Dispose()
    {
        foreach (var signer in Signers) signer.Dispose();
    }
}
