/*
 * Verifies or lists the signers of an already opened CMS message. It works through a native
 * message handle and a certificate store that it owns and disposes. For each signer index it reads
 * the signer's CERT_INFO and finds the signer's certificate, first in the store and otherwise
 * among CertsForCheck. CheckSign then runs native signature verification and records the outcome
 * per signer. GetSigners instead reads each signer's signing time. Both methods stop with an
 * exception when no signer is found or a signer certificate cannot be located.
 */
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.CommonObject.UnsafeStructVersion;
using NativeLibs.Interfaces.Enums;
using NativeLibs.Interfaces.Handles;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Threading;
using IxdeTro.Extensions;
using IxdeTro.Helper.Static;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data;
using IxdeTro.Interface.Data.CheckSignDto;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Exceptions;
using IxdeTro.InternalInterfaces;
using IxdeTro.Model;

using SignerInfo = IxdeTro.Model.SignerInfo;
namespace IxdeTro.Helper;

internal class CheckSignHelper : IDisposable
{
    /// <summary>
    /// This store is searched first for each signer's certificate.
    /// </summary>
    private readonly StoreHandle _storeMsgHandle;
    private readonly SafeCryptMsgHandle _cryptMsgHandle;
    private readonly IElraVo _cryptoNativeApi;
    private readonly IX509CertificateFactory _certFactory;
    private readonly ICryptoLoggerAdapter _logger;

    /// <summary>
    /// This is the fallback list matched by serial number when the store has no match. It may be
    /// null, and only undisposed X509CertificateTx instances with valid handles qualify.
    /// </summary>
    public IEnumerable<X509Certificate2Tx> CertsForCheck { get; set; }

    public CheckSignHelper(IElraVo cryptoNativeApi, StoreHandle msgStoreMsgHandle,
        SafeCryptMsgHandle msgHandle,
        IX509CertificateFactory certFactory, ICryptoLoggerAdapter logger)
    {
        _cryptoNativeApi = cryptoNativeApi;
        _storeMsgHandle = msgStoreMsgHandle;
        _cryptMsgHandle = msgHandle;
        _certFactory = certFactory;
        _logger = logger;
    }

    public IVerifyResult CheckSign(CancellationToken cancellationToken = default)
    {
        var signers = new List<ISigner>();
        DateTime? signDate = null;

        // The count helper already throws when the count cannot be read or is zero.
        int signersCount = GetSignersCountFromMsg();
        if (signersCount == 0)
        {
            throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptoSdkCannotEncode,
                "Не удалось найти сертификаты подписи в подписи"), _logger);
        }

        for (int i = 0; i < signersCount; ++i)
        {
            // Cancellation is checked once per signer, before any native work for that signer.
            cancellationToken.Check(_logger);
            var certForCheck = GetCertForCheckByNumSigner(i);

            // GetDateSignFromMsg returns a non-nullable DateTime, so this assigns on the first
            // iteration only. The result is therefore signer 0's date, or default(DateTime) if
            // that signer has no signing-time attribute.
            signDate ??= GetDateSignFromMsg(i);

            var certInfo = certForCheck.GetCertInfo();
            // The signer certificate's CERT_INFO is the control parameter. A false result is
            // stored in the Signer rather than thrown, so one bad signature does not stop the
            // other signers.
            bool result = _cryptoNativeApi.CryptMsgControl(_cryptMsgHandle,
                0, MsgControlType.CMSG_CTRL_VERIFY_SIGNATURE, ref certInfo);

            signers.Add(new Signer(certForCheck, result));
        }

        return new VerifyResult(signers, signDate);
    }

    /// <summary>
    /// Performs no verification; each signer gets its own signing time, default(DateTime) when the
    /// attribute is missing.
    /// </summary>
    public IEnumerable<ISignerInfo> GetSigners(CancellationToken cancellationToken = default)
    {
        int signersCount = GetSignersCountFromMsg();
        if (signersCount == 0)
        {
            throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptoSdkCannotEncode,
                "Не удалось найти сертификаты подписи в подписи"), _logger);
        }

        var signers = new List<SignerInfo>();
        for (int i = 0; i < signersCount; ++i)
        {
            cancellationToken.Check(_logger);
            var certForCheck = GetCertForCheckByNumSigner(i);

            var signDate = GetDateSignFromMsg(i);
            signers.Add(new SignerInfo(certForCheck, signDate));
        }

        return signers;
    }

    private int GetSignersCountFromMsg()
    {
        // The buffer size is sizeof(int) because the parameter is returned as a single int.
        int signersPcbData = sizeof(int);
        bool success = _cryptoNativeApi.CryptMsgGetParam(_cryptMsgHandle, CryptMsgParamType.CMSG_SIGNER_COUNT_PARAM, 0, out int signers, ref signersPcbData);
        if (!success)
        {
            throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptoSdkCannotEncode,
                "Не удалось получить количество подписантов из сообщения", _cryptoNativeApi.GetLastError), _logger);
        }

        if (signers == 0)
        {
            throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptoSdkCannotEncode,
                "Количество подписантов не определено", _cryptoNativeApi.GetLastError), _logger);
        }

        return signers;
    }

    /// <summary>
    /// The size call and the data call both return default(DateTime) on failure. The buffer is
    /// pinned so the attribute array and nested pointers inside it stay readable while being
    /// parsed. The first attribute with the signing-time OID wins.
    /// </summary>
    private unsafe DateTime GetDateSignFromMsg(int numSigner)
    {
        int pcbData = 0;
        bool success = _cryptoNativeApi.CryptMsgGetParam(_cryptMsgHandle,
            CryptMsgParamType.CMSG_SIGNER_AUTH_ATTR_PARAM, numSigner, IntPtr.Zero, ref pcbData);
        if (!success)
        {
            return default;
        }
        var pvDataTmp = new byte[pcbData];

        success = _cryptoNativeApi.CryptMsgGetParam(_cryptMsgHandle,
            CryptMsgParamType.CMSG_SIGNER_AUTH_ATTR_PARAM, numSigner, pvDataTmp, ref pcbData);

        if (!success)
        {
            return default;
        }

        var gch = GCHandle.Alloc(pvDataTmp, GCHandleType.Pinned);
        try
        {
            var attrs = (CRYPT_ATTRIBUTES_unsafe)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(CRYPT_ATTRIBUTES_unsafe))!;
            var collection = new CryptographicAttributeObjectCollection();
            for (int i = 0; i < attrs.cAttr; ++i)
            {
                var attrPtr = attrs.rgAttr + i;
                Pkcs9AttributeObjectHelper.AddCryptAttributeInCollection(collection, attrPtr);
            }
            var enumerator = collection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var attribute = enumerator.Current!;
                if (attribute.Oid.Value!.Equals(CryptConstants.OID_SIGNING_TIME))
                {
                    // Only the first value of the signing-time attribute is used.
                    return ((Pkcs9SigningTime)attribute.Values[0]).SigningTime;
                }
            }
        }
        finally
        {
            gch.Free();
        }
        return default;
    }

    /// <summary>
    /// Reads the signer's CERT_INFO, which carries the issuer and serial, and copies it to
    /// unmanaged memory for the store lookup. The returned certificate is created by the factory
    /// either from the store context or from a duplicated fallback context.
    /// </summary>
    private X509CertificateTx GetCertForCheckByNumSigner(int numSigner)
    {
        int pcbData = 0;
        if (!_cryptoNativeApi.CryptMsgGetParam(_cryptMsgHandle,
            CryptMsgParamType.CMSG_SIGNER_CERT_INFO_PARAM, numSigner, IntPtr.Zero, ref pcbData))
        {
            throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptoSdkCannotEncode,
                "Не удалось получить размер информации о подписчике", _cryptoNativeApi.GetLastError), _logger);
        }

        var pvDataTmp = new byte[pcbData];
        if (!_cryptoNativeApi.CryptMsgGetParam(_cryptMsgHandle,
            CryptMsgParamType.CMSG_SIGNER_CERT_INFO_PARAM, numSigner, pvDataTmp, ref pcbData))
        {
            throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptoSdkCannotEncode,
                "Не удалось получить размер информации о подписчике", _cryptoNativeApi.GetLastError), _logger);
        }

        // The pin must outlive the store lookup, because pointers inside the marshalled CERT_INFO
        // still refer into pvDataTmp.
        var gch = GCHandle.Alloc(pvDataTmp, GCHandleType.Pinned);

        try
        {
            var certInfo = (CERT_INFO)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(CERT_INFO))!;

            // The normalized serial is compared case-insensitively with the SerialNumber strings
            // of CertsForCheck.
            var certSerial = CertHelper.NormalizeSerialNumber(certInfo);

            var ptrCertInfo = Marshal.AllocHGlobal(Marshal.SizeOf(certInfo));
            try
            {
                Marshal.StructureToPtr(certInfo, ptrCertInfo, false);

                var ptrCert = _cryptoNativeApi.CertGetSubjectCertificateFromStore(_storeMsgHandle.DangerousGetHandle(),
                    (uint)(CertEncodingType.X509_ASN_ENCODING | CertEncodingType.PKCS_7_ASN_ENCODING), ptrCertInfo);

                X509CertificateTx? outCert = null;

                // A zero pointer means the message store holds no certificate matching this
                // signer.
                if (ptrCert == IntPtr.Zero)
                {
                    var certForCheck = CertsForCheck?.FirstOrDefault(cert =>
                        cert is X509CertificateTx certTx && !certTx.IsDisposed && !certTx.HandleIsInvalid &&
                        cert.SerialNumber != null &&
                        cert.SerialNumber.Equals(certSerial, StringComparison.CurrentCultureIgnoreCase));

                    if (certForCheck is not X509CertificateTx certCheck)
                    {
                        throw LoggerHelper.LogException(new IxdeTroException(ErrorCodes.CryptoSdkCannotEncode,
                            "Не удалось найти сертификат подписи в подписи"), _logger);
                    }

                    // The duplicate takes its own reference on the context, so the new certificate
                    // does not depend on the lifetime of the candidate in CertsForCheck.
                    var duplicatePtrCert = _cryptoNativeApi.CertDuplicateCertificateContext(certCheck.InnerHandle.DangerousGetHandle());

                    outCert = _certFactory.Create(duplicatePtrCert);
                }
                else
                {
                    outCert = _certFactory.Create(ptrCert);
                }

                return outCert;
            }
            finally
            {
                // Only the unmanaged CERT_INFO copy is freed here; the returned certificate wraps
                // a separate context.
                Marshal.FreeHGlobal(ptrCertInfo);
            }
        }
        finally
        {
            gch.Free();
        }
    }

    /// <summary>
    /// Disposes both native handles, so CheckSign and GetSigners cannot be used afterwards.
    /// </summary>
    public void Dispose()
    {
        _storeMsgHandle?.Dispose();
        _cryptMsgHandle?.Dispose();
    }
}
