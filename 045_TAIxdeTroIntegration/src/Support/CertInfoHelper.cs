/*
 * Builds one list of certificate search parameters from two input lists: Base64-encoded
 * certificate data and thumbprints. Each input string becomes one parameter tagged with its search
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TA.IxdeTro.Abstractions;
using TA.IxdeTro.Abstractions.Enums;
using TA.IxdeTro.Integration.Model;

namespace TA.IxdeTro.Integration.Support
{
    public class CertInfoHelper
    {
        /// <summary>
        /// Base64 entries come first, then thumbprints, each in input order; duplicates are kept.
        /// For example, base64 ["A","B"] and thumbs ["T"] give three parameters: Base64Str A,
        /// Base64Str B, Thumb T.
        /// </summary>
        public static List<ICertFindParams> GetCertFindParamList(List<string> publicKeysArrayBase64, List<string> publicKeysArrayThumb)
        {
            // Throws only when both lists are null or empty; one non-empty list is enough.
            if ((publicKeysArrayBase64 == null || publicKeysArrayBase64.Count == 0) &&
                (publicKeysArrayThumb == null || publicKeysArrayThumb.Count == 0))
            {
                throw new Exception("Информация о сертификатах не найдена (publicKeysArrayThumb / publicKeysArrayBase64)");
            }

            var certFindParamsForIxdeTro = new List<ICertFindParams>();
            
            // This null check is still needed, because the other list may be the one that is
            // non-empty.
            if (publicKeysArrayBase64 != null)
            {
                certFindParamsForIxdeTro
                    .AddRange(publicKeysArrayBase64
                        .Select(publicKeyInfo => new CertFindParams
                        {
                            TypeToSearchBy = CertParams.Base64Str,
                            DataToSearch = publicKeyInfo
                        }));
            }
            
            if (publicKeysArrayThumb != null)
            {
                certFindParamsForIxdeTro
                    .AddRange(publicKeysArrayThumb
                        .Select(inputThumb => new CertFindParams
                        {
                            TypeToSearchBy = CertParams.Thumb,
                            DataToSearch = inputThumb
                        }));
            }

            return certFindParamsForIxdeTro;
        }
    }
}
