/*
 * Builds an ICertInfo from a wrapped certificate and reads extra data from its native certificate
 * context. CreateCertInfo starts from the static CertHelper result and adds the EKU string. Unless
 * the certificate is flagged IsFL63Cert, it splits the subject CN into surname and given name. It
 * can add the root certificate's CN, thumbprint and serial, then adds a store name kept in a user
 * property. The other public methods each read one more fact on their own: the provider name, the
 * private-key usage period, a licence extension and key-usage flags. Native property reads use two
 * calls, one for the size and one for the data.
 */
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.CommonObject.UnsafeStructVersion;
using NativeLibs.Interfaces.Enums;
using Org.BouncyCastle.Asn1;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IxdeTro.Helper.Static;
using IxdeTro.Helper.X509Helper;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Support.CertInfo;
using IxdeTro.InternalInterfaces;

namespace IxdeTro.Helper;

internal class CertInfoCreator : ICertInfoCreator
{
    private readonly ICryptHelper _cryptHelper;
    private readonly IElraVo _cryptoNativeApi;
    private readonly ICryptoLoggerAdapter _logger;

    public CertInfoCreator(ICryptHelper cryptHelper, IElraVo cryptoNativeApi, ICryptoLoggerAdapter logger)
    {
        _cryptHelper = cryptHelper;
        _cryptoNativeApi = cryptoNativeApi;
        _logger = logger;
    }

    public ICertInfo CreateCertInfo(X509Certificate2Tx certificate, bool fillRootInfo = true)
    {
        var outputCertInfo = Static.CertHelper.CreateCertInfoFromX509CertInfo(certificate, _logger);
        outputCertInfo.Eku =
            _cryptHelper.GetCertEkuInfoByCertContextPtr(certificate.InnerHandle.DangerousGetHandle());
        // For IsFL63Cert certificates the name fields are left as the static helper set them.
        if (!outputCertInfo.IsFL63Cert)
        {
            InitNameFromSubject(certificate, outputCertInfo);
        }
        // Passing false skips the native root lookup entirely, so the Root* fields keep their
        // prior values.
        if (fillRootInfo)
        {
            FillRootInfo(certificate, outputCertInfo);
        }
        outputCertInfo.StoreName = GetCertStoreName(certificate);
        return outputCertInfo;
    }
    /// <summary>
    /// Дополнение информации сертификата данными корневого сертификата (CN, SerialNumber, Thumb)
    /// </summary>
    public void FillRootInfo(X509Certificate2Tx certificate, ICertInfo certInfo)
    {
        // The callback receives the root context pointer; a zero pointer returns early, leaving
        // RootCn, RootThumb and RootSerialNumber untouched.
        _cryptHelper.MakeRootCertAction(certificate.InnerHandle.DangerousGetHandle(), certRootPtr =>
        {
            CompleteOutCertInfoByRootCert(certRootPtr, certInfo);
        });
    }

    private void InitNameFromSubject(X509Certificate2Tx certificate, ICertInfo certInfo)
    {
        var subjectCn = _cryptoNativeApi.CertGetNameString(certificate.InnerHandle.DangerousGetHandle(), (uint)CertNameType.CERT_NAME_SIMPLE_DISPLAY_TYPE, 0, CryptConstants.OID_COMMON_NAME);
        try
        {
            // The first word becomes the surname and the rest the given name; for example "Doe
            // John Paul" gives SurName "Doe" and GivenName "John Paul", while "Doe John" gives
            // GivenName "John " with a trailing space. Runs of separators produce empty parts and
            // therefore extra spaces.
            var parts = subjectCn.Split([' ', ';', '\t', '\n']);
            certInfo.GivenName = parts[1] + " " + string.Join(" ", parts.Skip(2));
            certInfo.SurName = parts[0];
        }
        catch
        {
            certInfo.SurName = subjectCn;
            certInfo.GivenName = string.Empty;
        }
    }

    private void CompleteOutCertInfoByRootCert(IntPtr rootCertPtr, ICertInfo outputCertInfo)
    {
        if (rootCertPtr == IntPtr.Zero)
        {
            return;
        }
        outputCertInfo.RootCn = _cryptoNativeApi.CertGetNameString(rootCertPtr, (uint)CertNameType.CERT_NAME_SIMPLE_DISPLAY_TYPE, 0, CryptConstants.OID_COMMON_NAME);
        // The managed copy exists only to read thumbprint and serial and is disposed when the
        // method returns.
        using var certRoot = X509CertHelper.CreateX509Cert2(rootCertPtr);
        outputCertInfo.RootThumb = certRoot.Thumbprint;
        outputCertInfo.RootSerialNumber = certRoot.SerialNumber;
    }
    public string GetCertProviderName(X509Certificate2Tx certificate)
    {
        return GetCertProviderNameEx(certificate.InnerHandle.DangerousGetHandle());
    }
    /// <summary>
    /// The first call with a null buffer only writes the required size into pcbData; either failing
    /// call yields an empty string.
    /// </summary>
    private unsafe string GetCertProviderNameEx(IntPtr certPtr)
    {
        int pcbData = 0;

        if (!_cryptoNativeApi.CertGetCertificateContextProperty(certPtr,
            (uint)CertPropertyId.CERT_KEY_PROV_INFO_PROP_ID, null, ref pcbData))
        {
            return string.Empty;
        }

        var pbData = new byte[pcbData];

        if (!_cryptoNativeApi.CertGetCertificateContextProperty(certPtr,
            (uint)CertPropertyId.CERT_KEY_PROV_INFO_PROP_ID, pbData, ref pcbData))
        {
            return string.Empty;
        }

        fixed (byte* ptrPbData = pbData)
        {
            var provInfo = Marshal.PtrToStructure<CRYPT_KEY_PROV_INFO>(new IntPtr(ptrPbData));
            // The provider name is read while the buffer is still fixed, through the string
            // pointer found in the marshalled structure.
            return MarshalHelper.ReadWideString(provInfo.pwszProvName);
        }
    }
    private unsafe string GetCertStoreName(X509Certificate2Tx certificate)
    {
        // The property bytes are read as an ANSI string; a missing property or a failed read gives
        // an empty string.
        const uint CERT_FIRST_USER_PROP_ID = 32768;
        int pcbData = 0;

        bool getCertContextPropertyResult = _cryptoNativeApi.CertGetCertificateContextProperty(certificate.InnerHandle.DangerousGetHandle(),
            CERT_FIRST_USER_PROP_ID, null, ref pcbData);

        if (!getCertContextPropertyResult)
        {
            return "";
        }

        var pbData = new byte[pcbData];

        getCertContextPropertyResult = _cryptoNativeApi.CertGetCertificateContextProperty(certificate.InnerHandle.DangerousGetHandle(),
            CERT_FIRST_USER_PROP_ID, pbData, ref pcbData);

        if (!getCertContextPropertyResult)
        {
            return "";
        }

        fixed (byte* ptrPbData = pbData)
        {
            // Exactly pcbData bytes are converted, so the result length follows the stored byte
            // count.
            return Marshal.PtrToStringAnsi(new IntPtr(ptrPbData), pcbData);
        }

    }

    public (DateTime? NotBeforePrivateKey, DateTime? NotAfterPrivateKey) GetPrivateKeyUsagePeriod(X509Certificate2Tx certificate)
    {
        try
        {
            var extEnumerator = certificate.Extensions.GetEnumerator();

            while (extEnumerator.MoveNext())
            {
                var ext = extEnumerator.Current!;
                if (ext.Oid.Value == "2.5.29.16")
                {
                    var pcbData = default(int);
                    // Native decoding is tried first; a failed call or a zero size falls through
                    // to the BouncyCastle parse below.
                    if (_cryptoNativeApi.CryptDecodeObject((uint)(CertEncodingType.PKCS_7_ASN_ENCODING | CertEncodingType.X509_ASN_ENCODING), "{E36FC6F5-4880-4CB7-BA51-1FCD92CA1453}",
                        ext.RawData, ext.RawData.Length, 0, null, ref pcbData) && pcbData > 0)
                    {
                        var pvStructInfo = new byte[pcbData];
                        if (_cryptoNativeApi.CryptDecodeObject((uint)(CertEncodingType.PKCS_7_ASN_ENCODING | CertEncodingType.X509_ASN_ENCODING), "{E36FC6F5-4880-4CB7-BA51-1FCD92CA1453}",
                        ext.RawData, ext.RawData.Length, 0, pvStructInfo, ref pcbData))
                        {
                            var ftNotBefore = new FILETIME();
                            var ftNotAfter = new FILETIME();
                            // The FILETIME values are copied out of the pointers inside the
                            // decoded structure while the callback runs, before the buffer goes
                            // out of scope.
                            CertHelper.ByteArrayToStructureExecAction<CPCERT_PRIVATEKEY_USAGE_PERIOD>(pvStructInfo, (privKeyUsage) =>
                            {
                                ftNotBefore = (FILETIME)Marshal.PtrToStructure(privKeyUsage.pNotBefore, typeof(FILETIME))!;
                                ftNotAfter = (FILETIME)Marshal.PtrToStructure(privKeyUsage.pNotAfter, typeof(FILETIME))!;
                            });
                            return (ftNotBefore.ToDateTime(), ftNotAfter.ToDateTime());
                        }
                    }
                    //старый способ, больше как fallback
                    var existingTime = (DerSequence)Asn1Object.FromByteArray(ext.RawData);
                    var aNotBefore = (Asn1TaggedObject)((Asn1Sequence)existingTime)[0];
                    var aNotAfter = (Asn1TaggedObject)((Asn1Sequence)existingTime)[1];

                    // Passing false reads each tagged element's content as a GeneralizedTime under
                    // implicit tagging.
                    var notBefore = DerGeneralizedTime.GetInstance(aNotBefore, false);
                    var notAfter = DerGeneralizedTime.GetInstance(aNotAfter, false);
                    return (notBefore.ToDateTime(), notAfter.ToDateTime());
                }
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"Ошибка при получении срока действия закрытого ключа: {e.Message}");
        }
        return (null, null);
    }

    /// <summary>
    /// Returns true as soon as any extension carries this OID; the extension's value is not
    /// inspected.
    /// </summary>
    public bool GetCryptoProLicenceInfo(X509Certificate2Tx certificate)
    {
        var extEnumerator = certificate.Extensions.GetEnumerator();

        while (extEnumerator.MoveNext())
        {
            if (extEnumerator.Current!.Oid.Value == "1.2.643.2.2.49.2")
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reads the key usage extension; it returns true only when KeyAgreement, DataEncipherment and
    /// KeyEncipherment are all set. For example, KeyAgreement plus KeyEncipherment alone gives
    /// false, and so does a missing extension.
    /// </summary>
    public bool GetExtendedKeyUsage(X509Certificate2Tx certificate)
    {
        var extensionIKeyUsage = certificate.Extensions[CryptConstants.OID_KEY_USAGE] as X509KeyUsageExtension;
        if (extensionIKeyUsage == null) return false;

        var keyUsage = extensionIKeyUsage.KeyUsages;
        return ((keyUsage & X509KeyUsageFlags.KeyAgreement) == X509KeyUsageFlags.KeyAgreement &&
               (keyUsage & X509KeyUsageFlags.DataEncipherment) == X509KeyUsageFlags.DataEncipherment &&
               (keyUsage & X509KeyUsageFlags.KeyEncipherment) == X509KeyUsageFlags.KeyEncipherment);
    }
}
