/*
 * Holds the prefixes that mark a configuration value as an alias, an encrypted value, a language
 * string or an object reference, starting from fixed defaults keyed by directive name. The
 * configuration file parser can replace a prefix through UpdateToken, and the Is... checks then
 * test the start of a value against whichever prefix is current at the time of the call.
 */
using System.Collections.Generic;

namespace BrisaLio.Core.Configuration
{
    public class XConfigurationDirectiveTokens
    {
        public static readonly string AliasDirectiveName = "Alias";
        public static readonly string EncryptDirectiveName = "Encrypt";
        public static readonly string LanguageStringDirectiveName = "LanguageString";
        public static readonly string ObjectReferenceDirectiveName = "ObjectReference";

        public static readonly string DefaultAliasDirectiveToken = "@:";
        public static readonly string DefaultEncryptDirectiveToken = "~:";
        public static readonly string DefaultLanguageStringDirectiveToken = "$:";
        public static readonly string DefaultObjectReferenceDirective = "ref:";

        /// <summary>
        /// Maps a directive name to its current prefix; the constructor fills all four names and
        /// nothing removes an entry, so the getters below always find their key.
        /// </summary>
        private IDictionary<string, string> _tokens;

        internal XConfigurationDirectiveTokens()
        {
            _tokens = new Dictionary<string, string>();
            _tokens.Add(EncryptDirectiveName, DefaultEncryptDirectiveToken);
            _tokens.Add(AliasDirectiveName, DefaultAliasDirectiveToken);
            _tokens.Add(LanguageStringDirectiveName, DefaultLanguageStringDirectiveToken);
            _tokens.Add(ObjectReferenceDirectiveName, DefaultObjectReferenceDirective);
        }

        // This API should only be used by the configuration file parser
        internal void UpdateToken(string tokenName, string token)
        {
            // Indexer assignment overwrites an existing prefix or adds an unknown name without
            // error, so a later call for the same name simply wins.
            _tokens[tokenName] = token;
        }

        public string AliasDirectiveToken
        {
            get { return _tokens[AliasDirectiveName]; }
        }

        public string EncryptDirectiveToken
        {
            get { return _tokens[EncryptDirectiveName]; }
        }

        public string LanguageStringDirectiveToken
        {
            get { return _tokens[LanguageStringDirectiveName]; }
        }

        public bool IsAliased(string value)
        {
            // Example: with the default "@:" prefix, "@:MainDb" returns true and "MainDb" returns
            // false; a null value throws NullReferenceException from the StartsWith call.
            return value.StartsWith(AliasDirectiveToken);
        }

        public bool IsEncrypted(string value)
        {
            return value.StartsWith(EncryptDirectiveToken);
        }

        public bool IsLanguageString(string value)
        {
            return value.StartsWith(LanguageStringDirectiveToken);
        }
    }
}
