using System;

namespace Manager.Model.Master
{
    public static class CapitalAccounts
    {
        /// <summary>The built-in member sub-account expense claims are posted to (no stored CapitalSubaccount).</summary>
        public static readonly Guid ExpenseClaims = new Guid("6b1e7c2a-3f4d-4a5b-8c9d-0e1f2a3b4c5d");
    }
}
