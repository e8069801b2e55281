// Stands in for SeriousBit.Ellipter (serial number signing and checking; not served by NuGet).
// The licence check stays in force: this stand-in holds no signing scheme, so it accepts no key.
using System;

namespace SeriousBit.Ellipter
{
    public enum KeyStrength
    {
        Bit64,
    }

    public sealed class SerialsManager
    {
        public string PublicKey;

        public SerialsManager(string companyName, string privateKey, KeyStrength strength)
        {
        }

        /// <summary>Refuses every key.</summary>
        public bool IsValid(string serial) => false;

        /// <summary>The ID a valid key carries; no key is valid here.</summary>
        public long GetID(string serial) => throw new InvalidOperationException("The product key is not valid.");
    }
}
