using System;

namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// Specifies configuration directives used when parsing a configuration file.
    /// </summary>
    /// <remarks>Options are: 
    /// <list type="table">
    ///    <listheader>
    ///        <term>Directive</term>
    ///        <description>Description</description>
    ///    </listheader>
    ///    <item>
    ///        <description>Encrypt</description>
    ///        <term>Option expects configuration item value to be encrypted</term>
    ///    </item>
    ///    <item>
    ///         <description>Alias</description>
    ///        <term>Option expects configuration item name to be used as a configuration item alias as well.</term>
    ///    </item>
    ///    <item>
    ///         <description>LanguageString</description>
    ///        <term>Option expects the configuration value to be a language localization string.  This option will prevent character replacement</term>
    ///    </item>
    ///    <item>
    ///         <description>SpecialCharacters</description>
    ///        <term>Option expects that special characters will be converted.</term>
    ///    </item>
    ///    <item>
    ///         <description>AliasAndEncrypt</description>
    ///        <term>Combines the Alias and the Encrypt directives.</term>
    ///    </item>
    /// </list>
    /// </remarks>
    [Flags]
    public enum XConfigurationDirectives
    {
        /// <summary>
        /// This is a Flags enum: combine members with | and test them with a mask. None is zero, so
        /// HasFlag(None) is always true.
        /// </summary>
        None = 0x0,
        Alias = 0x1,
        Encrypt = 0x2,
        LanguageString = 0x4,
        SpecialCharacters = 0x8,
        /// <summary>
        /// Equals 0x3. A value with exactly the Alias and Encrypt bits set prints as
        /// AliasAndEncrypt from ToString.
        /// </summary>
        AliasAndEncrypt = Alias | Encrypt,
        PassToAllChildren = 0x10,
        IsParentRead = 0x20
    }
}
