/*
 * Contract for a printer link: Initialize reports success and collects errors, Write sends raw
 * bytes.
 */
using System;
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Interfaces
{
    public interface IConnection : IDisposable
    {
        bool Initialize(ref PrintServerErrors errors);
        void Write(byte[] tag);
    }
}
