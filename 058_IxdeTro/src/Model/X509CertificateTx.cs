/*
 * Pairs a native certificate context with a managed certificate built from the same encoded bytes,
 * and exposes parsed certificate data as lazily filled properties. Each of the three constructors
 * ends up with both a managed copy and a SafeCertContextHandle. Most properties call
 * CheckForCertInfo, which asks the ICertInfoCreator once for an ICertInfo and caches it. Root, key
 * period, provider, licence and key-usage data are later written into that same object, each group
 * fetched once behind its own flag. Hash algorithm, token info and name strings are read through
 * the handle on every access, so Handle must stay open until Dispose.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.Static;
using IxdeTro.Interface;
using IxdeTro.Interface.Data.InternalAbstract;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Interface.Support.CertInfo;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using NativeLibs.Interfaces.CommonObject.Enums;
using NativeLibs.Interfaces.Handles;
using NativeLibs.Interfaces.Init;

using X509Certificate2Tx = IxdeTro.Interface.Data.InternalAbstract.X509Certificate2Tx;
using HashAlgorithm = IxdeTro.Interface.Enums.HashAlgorithm;

namespace IxdeTro.Model;

/// <summary>
/// Сертификат ЭП
/// </summary>
internal sealed class X509CertificateTx : X509Certificate2Tx
{
    /// <summary>
    /// Обработчик контекста
    /// </summary>
    internal SafeCertContextHandle Handle { get; private set; }

    /// <summary>
    /// Дескриптор контекста невалидный
    /// </summary>
    internal bool HandleIsInvalid => Handle.IsInvalid;

    ///<inheritdoc/>
    public override bool IsDisposed => _disposed;

    ///<inheritdoc/>
    public override string SimpleName => GetSimpleName();

    /// <summary>
    /// Reused by CheckTimeValid and CheckCrl. Each Build replaces ChainStatus, so only the latest
    /// build is inspected.
    /// </summary>
    private readonly X509Chain _chain = new();
    private readonly ICertInfoCreator _creator;
    /// <summary>
    /// Created on first use and shared by all getters. The other Check helpers write further fields
    /// into this same object.
    /// </summary>
    private ICertInfo _certInfo;
    /// <summary>
    /// Each flag marks one group of _certInfo fields as fetched, so the creator call for that group
    /// runs at most once per instance.
    /// </summary>
    private bool _rootInfoFilled;
    private bool _privateKeyUsagePeriodFilled;
    private bool _providerNameFilled;
    private bool _cryptoProLicenceInfoFilled;
    private bool _extendedKeyUsage;
    private bool _disposed;

    #region Constructors

    /// <summary>
    /// The base is built from a copy of the encoded bytes at the pointer, while Handle wraps the
    /// pointer itself, and Dispose later disposes that handle.
    /// </summary>
    internal X509CertificateTx(IntPtr handle, ICertInfoCreator creator) : base(CreateX509Cert2(handle))
    {
        _creator = creator;
        Handle = new(handle);
    }

    /// <summary>
    /// The pointer is used only to copy the bytes for the base. The caller's handle object is kept,
    /// so disposing this certificate disposes that handle too.
    /// </summary>
    internal X509CertificateTx(SafeCertContextHandle handle, ICertInfoCreator creator) : base(CreateX509Cert2(handle.DangerousGetHandle()))
    {
        _creator = creator;
        Handle = handle;
    }

    /// <summary>
    /// The base parses rawData, and a separate native context is created from the same bytes.
    /// CreateCertContext throws if that fails.
    /// </summary>
    internal X509CertificateTx(byte[] rawData, ICertInfoCreator creator) : base(rawData)
    {
        _creator = creator;
        Handle = CreateCertContext(rawData);
    }

    #endregion

    ///<inheritdoc/>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        // An already closed handle is skipped, so a repeated Dispose doesn't touch it again.
        if (!Handle.IsClosed)
        {
            Handle.Dispose();
        }

        _disposed = true;
    }

    /// <summary>
    /// Marshals a fresh copy of the native struct on every access. Pointers inside it are usable
    /// only while Handle is open.
    /// </summary>
    internal CERT_CONTEXT CertContext => (CERT_CONTEXT)Marshal.PtrToStructure(Handle.DangerousGetHandle(), typeof(CERT_CONTEXT));

    #region Overrides

    ///<inheritdoc/>
    public override bool HasPrivateKey => throw new IxdeTroException(ErrorCodes.NotSupportMethod);

    ///<inheritdoc/>
    public override SafeHandle InnerHandle => Handle;

    private void CheckForCertInfo()
    {
        _certInfo ??= _creator.CreateCertInfo(this);
    }

    /// <summary>
    /// FillRootInfo writes into _certInfo instead of returning values, so the base info object must
    /// exist before it runs.
    /// </summary>
    private void CheckForRootInfo()
    {
        if (_rootInfoFilled)
        {
            return;
        }

        CheckForCertInfo();
        _creator.FillRootInfo(this, _certInfo);
        _rootInfoFilled = true;
    }

    private void CheckForPrivateKeyUsageInfo()
    {
        if (_privateKeyUsagePeriodFilled)
        {
            return;
        }

        CheckForCertInfo();
        (DateTime? notBeforePrivateKey, DateTime? notAfterPrivateKey) = _creator.GetPrivateKeyUsagePeriod(this);
        _certInfo.NotBeforePrivateKey = notBeforePrivateKey;
        _certInfo.NotAfterPrivateKey = notAfterPrivateKey;
        _privateKeyUsagePeriodFilled = true;
    }

    private void CheckForProviderName()
    {
        if (_providerNameFilled)
        {
            return;
        }

        CheckForCertInfo();
        _certInfo.ProviderName = _creator.GetCertProviderName(this);
        _providerNameFilled = true;
    }

    ///<inheritdoc/>
    public override string CompanyName
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.Cn;
        }
    }

    ///<inheritdoc/>
    public override string Country
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.Country;
        }
    }

    ///<inheritdoc/>
    public override string Eku
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.Eku;
        }
    }

    ///<inheritdoc/>
    public override string Email
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.Email;
        }
    }

    ///<inheritdoc/>
    public override string GivenName
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.GivenName;
        }
    }

    ///<inheritdoc/>
    public override string Inn
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.Inn;
        }
    }

    ///<inheritdoc/>
    public override string InnFl
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.InnFl;
        }
    }

    ///<inheritdoc/>
    public override string InnStrict
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.InnStrict;
        }
    }

    ///<inheritdoc/>
    public override string InnFlStrict
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.InnFlStrict;
        }
    }

    ///<inheritdoc/>
    public override bool IsFL63Cert
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.IsFL63Cert;
        }
    }

    ///<inheritdoc/>
    public override string IssuerCompanyName
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.IssuerCn;
        }
    }

    ///<inheritdoc/>
    public override string IssuerO
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.IssuerO;
        }
    }

    ///<inheritdoc/>
    public override string Locality
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.Locality;
        }
    }

    ///<inheritdoc/>
    public override string O
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.O;
        }
    }

    ///<inheritdoc/>
    public override string Ogrn
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.Ogrn;
        }
    }

    ///<inheritdoc/>
    public override string Ou
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.Ou;
        }
    }

    ///<inheritdoc/>
    public override string PublicKeyOid
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.PublicKeyOid;
        }
    }

    ///<inheritdoc/>
    public override string Rns
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.Rns;
        }
    }

    ///<inheritdoc/>
    public override string RnsFss
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.RnsFss;
        }
    }

    ///<inheritdoc/>
    public override string RootCn
    {
        get
        {
            CheckForRootInfo();
            return _certInfo.RootCn;
        }
    }

    ///<inheritdoc/>
    public override string RootSerialNumber
    {
        get
        {
            CheckForRootInfo();
            return _certInfo.RootSerialNumber;
        }
    }

    ///<inheritdoc/>
    public override string RootThumb
    {
        get
        {
            CheckForRootInfo();
            return _certInfo.RootThumb;
        }
    }

    ///<inheritdoc/>
    public override string Snils
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.Snils;
        }
    }

    ///<inheritdoc/>
    public override string State
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.State;
        }
    }

    ///<inheritdoc/>
    public override string Street
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.Street;
        }
    }

    ///<inheritdoc/>
    public override string Surname
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.SurName;
        }
    }

    ///<inheritdoc/>
    public override string Title
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.Title;
        }
    }

    ///<inheritdoc/>
    public override string ProviderName
    {
        get
        {
            CheckForProviderName();
            return _certInfo.ProviderName;
        }
    }

    ///<inheritdoc/>
    public override string StoreName
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.StoreName;
        }
    }

    ///<inheritdoc/>
    public override DateTime? NotAfterPrivateKey
    {
        get
        {
            CheckForPrivateKeyUsageInfo();
            return _certInfo.NotAfterPrivateKey;
        }
    }

    ///<inheritdoc/>
    public override DateTime? NotBeforePrivateKey
    {
        get
        {
            CheckForPrivateKeyUsageInfo();
            return _certInfo.NotBeforePrivateKey;
        }
    }

    ///<inheritdoc/>
    public override HashAlgorithm HashAlgorithm
    {
        get
        {
            // The certificate type is read from the native context on every call, and nothing here
            // is cached.
            CertType certType = CertHelper.GetCertTypeFromPtr(Handle.DangerousGetHandle());

            // The two 2012 types map to their 256- and 512-bit hashes. Any other type falls back
            // to Gost_34_11_2010.
            return certType switch
            {
                CertType.Cert2012_256 => HashAlgorithm.Stribog_256,
                CertType.Cert2012_512 => HashAlgorithm.Stribog_512,
                _ => HashAlgorithm.Gost_34_11_2010,
            };
        }
    }

    ///<inheritdoc/>
    public override string AuthorityKeyIdentifier => CertHelper.GetAuthorityKeyIdentifier(this);

    ///<inheritdoc/>
    public override ITokenInfo TokenInfo => GetTokenInfo();

    ///<inheritdoc/>
    public override string SubjectWithOids => GetCertNameOIDString();

    #endregion

    #region OverridesFL63

    ///<inheritdoc/>
    public override string Ogrnip
    {
        get
        {
            CheckForCertInfo();
            return _certInfo.Ogrnip;
        }
    }

    #endregion

    private void CheckForCryptoProLicenceInfo()
    {
        if (_cryptoProLicenceInfoFilled)
        {
            return;
        }

        CheckForCertInfo();
        _certInfo.HasCryptoProLicence = _creator.GetCryptoProLicenceInfo(this);
        _cryptoProLicenceInfoFilled = true;
    }

    private void CheckForExtendedKeyUsage()
    {
        if (_extendedKeyUsage)
        {
            return;
        }

        CheckForCertInfo();
        // The flag _extendedKeyUsage only records that the value was fetched. The value itself
        // lives in _certInfo.ExtendedKeyUsage.
        _certInfo.ExtendedKeyUsage = _creator.GetExtendedKeyUsage(this);
        _extendedKeyUsage = true;
    }

    /// <summary>
    /// Есть ли лицензия на СКЗИ "КриптоПРО CSP".
    /// </summary>
    public override bool HasCryptoProLicence
    {
        get
        {
            CheckForCryptoProLicenceInfo();
            return _certInfo.HasCryptoProLicence;
        }
    }

    /// <summary>
    /// Расширенное использование ключа выполнено?
    /// </summary>
    public override bool ExtendedKeyUsage
    {
        get
        {
            CheckForExtendedKeyUsage();
            return _certInfo.ExtendedKeyUsage;
        }
    }

    private static X509Certificate2 CreateX509Cert2(IntPtr handle)
    {
        // Takes a snapshot of the CERT_CONTEXT at the pointer and hands it to the overload that
        // copies its encoded bytes.
        return CreateX509Cert2((CERT_CONTEXT)Marshal.PtrToStructure(handle, typeof(CERT_CONTEXT)));
    }

    /// <summary>
    /// Copies cbCertEncoded bytes out of native memory; the length is an int, so it must fit
    /// in a signed 32-bit count.
    /// </summary>
    private static X509Certificate2 CreateX509Cert2(CERT_CONTEXT certContext)
    {
        byte[] rawData = new byte[certContext.cbCertEncoded];
        Marshal.Copy(certContext.pbCertEncoded, rawData, 0, certContext.cbCertEncoded);
        // The managed certificate is built from this managed copy, not from the native buffer.
        X509Certificate2 cert2 = new(rawData);

        return cert2;
    }

    private static SafeCertContextHandle CreateCertContext(byte[] rawData)
    {
        SafeCertContextHandle handle = CryptoInit.NativeApi.CertCreateCertificateContext(CertEncodingType.PKCS_7_OR_X509_ASN_ENCODING, rawData, rawData.Length);

        // An invalid handle becomes an IxdeTroException carrying the native last error, so the
        // byte-array constructor can't finish with an invalid Handle.
        if (handle.IsInvalid)
        {
            throw new IxdeTroException(ErrorCodes.Unknow, "При попытке создания сертификата из переданных данных произошла ошибка", CryptoInit.NativeApi.GetLastError);
        }

        return handle;
    }

    private bool CheckTimeValid()
    {
        // Build's own result is ignored and only ChainStatus is checked. A chain that fails for
        // other reasons, such as an untrusted root, still passes when no entry is NotTimeValid.
        _ = _chain.Build(this);
        return _chain.ChainStatus.All(q => q.Status != X509ChainStatusFlags.NotTimeValid);
    }

    private bool CheckCrl()
    {
        _ = _chain.Build(this);
        // Only a Revoked entry makes this false. A status such as RevocationStatusUnknown still
        // passes.
        return _chain.ChainStatus.All(q => q.Status != X509ChainStatusFlags.Revoked);
    }

    /// <summary>
    /// Uses a two-call pattern: the first call with a null buffer reports the property length, and
    /// the second fills a buffer of that size. The result is true only when both calls succeed, and
    /// the bytes are never examined.
    /// </summary>
    private bool CertCheckPrivateKey()
    {
        int pDataLen = 0;
        if (!CryptoInit.NativeApi.CertGetCertificateContextProperty(Handle.DangerousGetHandle(), (int)CertPropId.CERT_KEY_PROV_INFO_PROP_ID, null, ref pDataLen)) //получаем длину данных
        {
            return false;
        }

        byte[] pCertInfo = new byte[pDataLen];

        return CryptoInit.NativeApi.CertGetCertificateContextProperty(Handle.DangerousGetHandle(), (int)CertPropId.CERT_KEY_PROV_INFO_PROP_ID, pCertInfo, ref pDataLen);
    }

    private bool CheckCertForNotSignByHimSelft()
    {
        byte intendedKeyUsage = 0;
        // Reads one byte of intended key-usage bits. The result is true only when the call
        // succeeds and the DigitalSignature bit is set.
        return CryptoInit.NativeApi.CertGetIntendedKeyUsage((int)CertEncodingType.PKCS_7_OR_X509_ASN_ENCODING, CertContext.pCertInfo, ref intendedKeyUsage, 1) && (intendedKeyUsage & (int)KeyUsageTypes.DigitalSignature) != 0;
    }

    private bool CheckChain(IVellaTecTokenLogon tokenLogon)
    {
        // Zero usage identifiers with AnyUsageType mean the chain is built without requiring any
        // extended key usage.
        CERT_ENHKEY_USAGE certEnhkeyUsage = new()
        {
            cUsageIdentifier = 0,
            rgpszUsageIdentifier = IntPtr.Zero
        };
        CERT_USAGE_MATCH certUsageMatch = new()
        {
            dwType = CertUsageMatchType.AnyUsageType,
            Usage = certEnhkeyUsage,
        };
        CERT_CHAIN_PARA chainPara = new()
        {
            cbSize = Marshal.SizeOf(typeof(CERT_CHAIN_PARA)),
            RequestedUsage = certUsageMatch
        };

        // A failed native call returns false before any chain context is read.
        if (!CryptoInit.NativeApi.CertGetCertificateChain(IntPtr.Zero, Handle.DangerousGetHandle(), IntPtr.Zero, IntPtr.Zero, ref chainPara, 1, IntPtr.Zero, out ChainContextHandle certChainContext, tokenLogon))
        {
            return false;
        }

        // The using block disposes the chain context after its status is read, on both return
        // paths.
        using (certChainContext)
        {
            CERT_CHAIN_CONTEXT cert_chain_context = (CERT_CHAIN_CONTEXT)Marshal.PtrToStructure(certChainContext.DangerousGetHandle(), typeof(CERT_CHAIN_CONTEXT));

            // Only an error status of exactly 0 or 1 is accepted. For example, 1 passes, but 3
            // fails because an extra bit is set.
            if (cert_chain_context.dwErrorStatus != 0 && cert_chain_context.dwErrorStatus != 1)
            {
                return false;
            }
        }

        return true;
    }

    internal CERT_CONTEXT GetCertContext()
    {
        return (CERT_CONTEXT)Marshal.PtrToStructure(Handle.DangerousGetHandle(), typeof(CERT_CONTEXT));
    }

    internal CERT_INFO GetCertInfo()
    {
        CERT_CONTEXT certContext = GetCertContext();
        // The returned CERT_INFO is read from memory behind the native context, so its pointers
        // are valid only while Handle is open.
        return (CERT_INFO)Marshal.PtrToStructure(certContext.pCertInfo, typeof(CERT_INFO));
    }

    private ITokenInfo GetTokenInfo()
    {
        StorageInfo storageInfo = new();

        // A failed native query yields null. On success, slot, type and format are copied, and
        // version, label and serial are decoded with ToStringUtf8.
        if (!CryptoInit.NativeApi.CertGetTokenInfo(Handle.DangerousGetHandle(), ref storageInfo))
        {
            return null;
        }

        // A new TokenInfo is built on each read of the TokenInfo property, so two reads return
        // distinct objects.
        return new TokenInfo
        {
            SlotId = storageInfo.TokenInfo.SlotId,
            TokenType = storageInfo.TokenInfo.TokenType,
            FormatType = storageInfo.FormatType,
            Version = storageInfo.TokenVersion.ToStringUtf8(),
            TokenName = storageInfo.TokenLabel.ToStringUtf8(),
            SerialNumber = storageInfo.SerialNumber.ToStringUtf8()
        };
    }

    private string GetCertNameOIDString()
    {
        CERT_INFO certInfo = GetCertInfo();
        // CERT_OID_NAME_STR writes attribute types as dotted OIDs. Subject is passed by ref from
        // the local CERT_INFO copy.
        return CryptoInit.NativeApi.CertNameToStr((int)CertEncodingType.PKCS_7_OR_X509_ASN_ENCODING, ref certInfo.Subject, CertNameStrTypeAndFlags.CERT_OID_NAME_STR);
    }

    private string GetSimpleName()
    {
        // The CN OID is passed as the type parameter. The result isn't cached, so each SimpleName
        // read calls native code.
        return CryptoInit.NativeApi.CertGetNameString(Handle.DangerousGetHandle(), (int)CertName.CERT_NAME_SIMPLE_DISPLAY_TYPE, (int)CertNameFlags.NONE, Strings.Rdn_Oid.RDN_CN);
    }
}
