/*
 * Creates a certificate signing request whose key pair is generated on a hardware token.
 * CreateCertificateRequest opens the token by slot and type and builds a container identifier from
 * DN fields. It stops if a key with that identifier already exists; otherwise it generates the key
 * pair. It then turns the DN and the requested extensions into unmanaged UTF-8 string arrays for
 * the native TokenCreateCSR call. How DN values are tagged and how the extension list is laid out
 * depend on the token type. Every unmanaged buffer comes from one HeapBlockRetainer, so all of
 * them must be used before its using block ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using NativeLibs.Interfaces;
using NativeLibs.Interfaces.CommonObject;
using NativeLibs.Interfaces.CommonObject.CommonStructure;
using Org.BouncyCastle.Utilities.Encoders;
using IxdeTro.Extensions;
using IxdeTro.Helper;
using IxdeTro.Helper.ReenroleManager;
using IxdeTro.Interface.Base;
using IxdeTro.Interface.Data.ReenroleManager;
using IxdeTro.Interface.Enums;
using IxdeTro.Interface.Exceptions;
using IxdeTro.Model.ReenroleManager;
using IxdeTro.SignHashHelper;

namespace IxdeTro.CryptoProviders.ReenroleManager;

internal class TokenCertRequestCreator
{
    private readonly IElraVo _cryptoNativeApi;
    private readonly ICryptoLoggerAdapter _logger;
    private readonly IVellaTecTokenLogon _tokenLogon;


    public TokenCertRequestCreator(
        IElraVo cryptoNativeApi,
        IVellaTecTokenLogon tokenLogon,
        ICryptoLoggerAdapter logger)
    {
        _cryptoNativeApi = cryptoNativeApi;
        _tokenLogon = tokenLogon;
        _logger = logger;
    }

    /// <summary>
    /// Maps the token type to the fixed name placed in the 1.2.643.100.111 extension. Any type
    /// other than 1, 2 or 3 throws ArgumentException.
    /// </summary>
    private string GetTokenSignProvName(uint tokenType)
    {
        return tokenType switch
        {
            1u => "СКЗИ Рутокен ЭЦП",
            2u => "СКЗИ JaCarta",
            3u => "СКЗИ «MS_KEY K» - «АНГАРА»",
            _ => throw new ArgumentException("Неизвестный тип токена"),
        };
    }

    /// <summary>
    /// Returns the request bytes together with the container name. Each native failure is logged
    /// and thrown as IxdeTroException carrying the native last-error code.
    /// </summary>
    public ShortCertRequestResult CreateCertificateRequest(TokenCertRequestParams requestParams)
    {
        var tinf = new TokenInfo
        {
            SlotId = requestParams.TokenInfo.SlotId,
            TokenType = requestParams.TokenInfo.TokenType,
        };

        // Only SlotId and TokenType are copied into the native struct, which is passed by ref.
        if (!_cryptoNativeApi.TokenAcquireContext(out var containerHandle, ref tinf, _tokenLogon))
        {
            throw LoggerHelper.LogException(
                new IxdeTroException(ErrorCodes.MssKeyNotFindCryptprov,
                    "Не удалось найти криптопровайдера, возможно не вставлен токен", _cryptoNativeApi.GetLastError),
                _logger);
        }

        using (containerHandle)
        {
            var dnDict = CertRequestHelper.ParseDn(requestParams.DN);
            var commonName = CertRequestHelper.GetDnField(dnDict, "SN", "2.5.4.4");
            var inn = CertRequestHelper.GetDnField(dnDict, "1.2.643.100.4", "1.2.643.3.131.1.1");

            var certContainerStr = CertRequestHelper.GenContainerNameByCnAndINN(commonName, inn);

            // Stops before key generation if the token already holds a key with this identifier.
            if (_cryptoNativeApi.TokenFindKeyById(containerHandle, certContainerStr))
            {
                throw LoggerHelper.LogException(
                    new IxdeTroException(ErrorCodes.CryptokeyExist, "Ключ с таким идентификатором (" +
                                                                          certContainerStr +
                                                                          ") уже существует",
                        _cryptoNativeApi.GetLastError), _logger);
            }

            // The key algorithm follows the local provider category, not the token type.
            var keyAlgorithmType = ReenrollManagerHelper.KeyAlgorithmByCryptoProviderCategory(
                requestParams.LocalProvider, _logger);

            if (!_cryptoNativeApi.TokenGenerateKeyPair(containerHandle, keyAlgorithmType, certContainerStr,
                    out var ppPublicKey))
            {
                throw LoggerHelper.LogException(
                    new IxdeTroException(ErrorCodes.CryptoGenKeys, "Ошибка генерации ключевой пары",
                        _cryptoNativeApi.GetLastError), _logger);
            }

            using (ppPublicKey)
            {
                // SplitDN yields (key, value) pairs that the loop below rewrites in place to add
                // ASN.1 string-type prefixes.
                var dnListTuples = CertRequestHelper.SplitDN(requestParams.DN, true);

                for (int i = 0; i < dnListTuples.Count; i++)
                {
                    var key = dnListTuples[i].Item1;
                    var value = dnListTuples[i].Item2;

                    // For these OIDs the value gets a NUMERICSTRING: prefix on every token type
                    // except 3. A value that already starts with the prefix is left as is, so the
                    // prefix is never doubled.
                    if (key == "1.2.643.100.3" || key == "1.2.643.100.1" || key == "1.2.643.3.131.1.1" ||
                        key == "1.2.643.100.5" || key == "1.2.643.3.141.1.1" || key == "1.2.643.3.141.1.2" ||
                        key == "1.2.643.100.4")
                    {
                        
                        if (requestParams.TokenInfo.TokenType != 3u && !value.StartsWith("NUMERICSTRING:"))
                        {
                            dnListTuples[i] = (key, "NUMERICSTRING:" + value);
                        }
                        
                    }
                    else if (key == "1.2.840.113549.1.9.1" && requestParams.TokenInfo.TokenType == 1u)
                    {

                        // э - мыло
                        if (!value.StartsWith("IA5STRING:"))
                        {
                            // Only token type 1 prefixes the e-mail address OID, using IA5STRING:.
                            dnListTuples[i] = (key, "IA5STRING:" + value);
                        }

                    }
                    else if (key == "2.5.4.6" && requestParams.TokenInfo.TokenType == 1u)
                    {
                        if (!value.StartsWith("PRINTABLESTRING:"))
                        {
                            dnListTuples[i] = (key, "PRINTABLESTRING:" + value);
                        }
                    }
                }

                // Every block allocated below is freed when this using ends, so the native CSR
                // call must happen inside it.
                using (var heapBlocks = new HeapBlockRetainer())
                {
                    // This is a flat pointer array with two slots per DN pair, key then value.
                    // Five pairs give ten pointers, matching the count passed to TokenCreateCSR.
                    var szNameValueArray = heapBlocks.Alloc(Marshal.SizeOf(typeof(IntPtr)) * dnListTuples.Count * 2);
                    unsafe
                    {
                        var pNameValuePtr = (IntPtr*) szNameValueArray;

                        // В ESMART cекция с DN обрабатывается корректно, содержимое не переворачивается
                        // реализовано эсмартом через wcstombs_l(p, label, (size_t)-1, GetConsoleCP(), (_locale_t)0);
                        foreach (var (key, value) in dnListTuples)
                        {
                            *pNameValuePtr++ = heapBlocks.AllocString(key, Encoding.UTF8);
                            *pNameValuePtr++ = heapBlocks.AllocString(value, Encoding.UTF8);
                        }
                    }

                    // The extension list is flat, in groups: a name or OID, then its value, then,
                    // for token type 3 only, a flag entry added by AddEsmartParamToExt.
                    var listExt = new List<string>();

                    // Appends the flag only for token type 3, so every other type gets plain
                    // name/value pairs.
                    void AddEsmartParamToExt(string extValue)
                    {
                        if (requestParams.TokenInfo.TokenType != 3u)
                            return;

                        listExt.Add(extValue);
                    }

                    // Adds the template extension under 1.3.6.1.4.1.311.21.7 for the given OID,
                    // followed by flag "0".
                    void GetEKU(string certTemplateStr)
                    {
                        string eKuExtValue;
                        // Type 3 gets the template structure encoded by the native API as DER hex.
                        // Other types get a text ASN1 sequence of the OID followed by integers 1
                        // and 0.
                        if (requestParams.TokenInfo.TokenType == 3u)
                        {
                            var tmpl = new CERT_TEMPLATE_EXT
                            {
                                dwMajorVersion = 1,
                                pszObjId = certTemplateStr,
                            };

                            var tmplParam = heapBlocks.AllocStruct(tmpl);

                            var ext = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi,
                                (int) (MsgEncodingType.X509_ASN_ENCODING | MsgEncodingType.PKCS_7_ASN_ENCODING), 64,
                                tmplParam, "Не удалось закодировать объект Шаблон", _logger);

                            eKuExtValue = "DER:" + Hex.ToHexString(ext);
                        }
                        else
                        {
                            eKuExtValue = "ASN1:SEQUENCE:seq_sect\n" + "[seq_sect]\n" +
                                          "field1=OID:" + certTemplateStr + "\n" +
                                          "field2=INTEGER:1\n" + "field3=INTEGER:0";
                        }

                        // 311_IDop
                        listExt.Add("1.3.6.1.4.1.311.21.7");
                        listExt.Add(eKuExtValue);
                        AddEsmartParamToExt("0");
                    }


                    // When a template is given, its extension is added here. Because the next
                    // condition then fails, the keyUsage and extendedKeyUsage pair is added as
                    // well.
                    if (!string.IsNullOrEmpty(requestParams.CertTemplate))
                    {
                        GetEKU(requestParams.CertTemplate);
                    }

                    // Without a template, an EKU containing no comma is treated as a single
                    // template OID. A list such as "1.3.6.1.5.5.7.3.2,1.3.6.1.5.5.7.3.4" goes to
                    // the else branch instead.
                    if (string.IsNullOrEmpty(requestParams.CertTemplate) && !requestParams.EKU.Contains(','))
                    {
                        GetEKU(requestParams.EKU);
                    }
                    else
                    {
                        // A fixed key usage set is sent alongside the caller's EKU string, which
                        // is passed verbatim; both carry flag "1".
                        var keyUsageParam = "digitalSignature,nonRepudiation,keyEncipherment,dataEncipherment";
                        listExt.Add("keyUsage");
                        listExt.Add(keyUsageParam);
                        AddEsmartParamToExt("1");

                        listExt.Add("extendedKeyUsage");
                        listExt.Add(requestParams.EKU);
                        AddEsmartParamToExt("1");
                    }

                    // IdentificationKind's BitConverter bytes are DER-encoded by the native API
                    // and added under 1.2.643.100.114.
                    var dIdKind = CertRequestHelper.CryptEncodeObject(_cryptoNativeApi,
                        (int) (MsgEncodingType.X509_ASN_ENCODING | MsgEncodingType.PKCS_7_ASN_ENCODING), 27,
                        heapBlocks.AllocBytes(BitConverter.GetBytes(requestParams.IdentificationKind)),
                        "Не удалось закодировать объект IdentificationKind", _logger);

                    var iDkindExtValue = "DER:" + Hex.ToHexString(dIdKind);
                    listExt.Add("1.2.643.100.114");
                    listExt.Add(iDkindExtValue);
                    AddEsmartParamToExt("0");

                    if (requestParams.AltNames?.Count > 0)
                    {
                        var ltmpl = CertRequestHelper.GetAltNameInfoBuf(_cryptoNativeApi, requestParams.AltNames,
                            heapBlocks, _logger);

                        var extLtmpl = "DER:" + Hex.ToHexString(ltmpl);
                        listExt.Add("2.5.29.17");
                        listExt.Add(extLtmpl);
                        AddEsmartParamToExt("0");
                    }
                    // This extension is added for every request, with its text chosen by token
                    // type through GetTokenSignProvName.
                    listExt.Add("1.2.643.100.111");
                    listExt.Add("ASN1:FORMAT:UTF8,UTF8String:" + 
                                GetTokenSignProvName(requestParams.TokenInfo.TokenType));
                    AddEsmartParamToExt("0");

                    // One pointer is allocated per list entry. listExt.Count already includes any
                    // type-3 flags, so the count passed to the native call matches.
                    var list = heapBlocks.Alloc(Marshal.SizeOf(typeof(IntPtr)) * listExt.Count);

                    unsafe
                    {
                        var oidPtr = (IntPtr*) list;
                        foreach (var ext in listExt)
                        {
                            *oidPtr++ = heapBlocks.AllocString(ext, Encoding.UTF8);
                        }
                    }

                    var mReq = IntPtr.Zero;
                    var mReqLen = 0;

                    // No request attributes are passed (null pointer and zero count). On success,
                    // mReq and mReqLen describe the native request buffer.
                    if (!_cryptoNativeApi.TokenCreateCSR(ppPublicKey, szNameValueArray,
                            dnListTuples.Count * 2, IntPtr.Zero, 0,
                            list, listExt.Count, ref mReq, ref mReqLen))
                    {
                        throw LoggerHelper.LogException(
                            new IxdeTroException(ErrorCodes.CryptokeyExist,
                                "Ошибка создания запроса на сертификат", _cryptoNativeApi.GetLastError), _logger);
                    }

                    // Copies mReqLen bytes of the native request into a managed array.
                    var bdRequest = mReq.GetByteFromPtr(mReqLen);

                    // The name is reported as the identifier repeated around "||", for example
                    // "abc||abc".
                    return new ShortCertRequestResult
                    {
                        ContainerName = certContainerStr + "||" + certContainerStr,
                        BdRequest = bdRequest,
                    };
                }
            }
        }
    }
}
