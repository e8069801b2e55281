using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using IxdeTro.Interface.Support.CertInfo;

namespace IxdeTro.Interface.Base
{
    /// <summary>Settings of the library given by the host program.</summary>
    public interface ICrossCryptoSettings
    {
        /// <summary>Address of the time-stamp server used for CAdES-T signatures.</summary>
        string TspServerAddress { get; }
        StoreLocation? StoreLocationDefault { get; }
        /// <summary>Data larger than this (bytes) goes through a temporary file; null sets no limit.</summary>
        int? MaxFileSizeInMemory { get; }
        string TempFilePath { get; }
        bool? DisableCheckPrivateKeyDateValidity { get; }
        IProxySettings ProxySettings { get; }
    }

    /// <summary>Proxy for the library's own HTTP calls (CRL, TSP).</summary>
    public interface IProxySettings
    {
        string Login { get; }
        string Password { get; }
        string Url { get; }
    }

    /// <summary>Process-wide start-up parameters of the native library.</summary>
    public interface ICrossCryptoInit
    {
        bool ForceInitializeCryptoApi { get; }
        ICryptoLoggerAdapter Logger { get; }
    }

    /// <summary>PIN entry for tokens.</summary>
    public interface ICrossCryptoTokenLogon
    {
        Func<RequestParams, RequestResult> OnPinCodeRequest { get; }
    }

    /// <summary>Asks the user for a new key container name.</summary>
    public interface ICrossCryptoContainerNameEnquirer
    {
        string EnquireContainerName(string previousContainerName);
    }

    public enum TokenType : uint
    {
        Unknown = 0,
        RuToken = 1,
        JaCarta = 2,
        VipNet_ruTOKEN = 3
    }

    /// <summary>What the token asks for when it wants a PIN.</summary>
    public class RequestParams
    {
        public TokenType Type { get; set; }
        public IList<ICertInfo> Certificates { get; set; }
        public bool WrongLastInput { get; set; }
        public uint MaxPinLen { get; set; }
        public uint InputTryLeft { get; set; }
        public uint MaxTryCount { get; set; }
    }

    /// <summary>The user's answer to a PIN request.</summary>
    public class RequestResult
    {
        public bool InputSuccess { get; set; }
        public string PinCode { get; set; }
    }
}
