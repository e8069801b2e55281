/*
 * Holds one enum value for display in a list. ToString returns localized text from XEnum.ToText
 * under a configuration name, or the plain enum name when language strings are turned off.
 */
using System;
using BrisaLio.Core.Configuration;

//-----------------------------------------------------------------------------
#region XEnumListItem<TEnum> class

namespace BrisaLio.Core {
  public class XEnumListItem<TEnum> where TEnum : struct, IConvertible {

    private TEnum _value;
    private bool _useLanguageString = true;
    /// <summary>
    /// Matches the default name that XEnum.ToText uses, so a list item made with the shorter
    /// constructors gets the same text as calling ToText directly.
    /// </summary>
    private string _configurationName = "BrisaLio.Core.Configuration.DefaultName";

    public XEnumListItem( TEnum value, bool useLanguageString, string configurationName  ) {
      _value = value;
      _useLanguageString = useLanguageString;
      _configurationName = configurationName;
    }//constructor

    public XEnumListItem( TEnum value, bool useLanguageString ) : this ( value, useLanguageString, "BrisaLio.Core.Configuration.DefaultName" ) {
    }//constructor

    public XEnumListItem( TEnum value ) : this ( value, true, "BrisaLio.Core.Configuration.DefaultName" ) { }//constructor

    public TEnum Value {
      get {
        return( _value );
      }
    }//property

    /// <summary>
    /// The value is never changed after construction, so repeated calls give the same text as long
    /// as the language source does not change.
    /// </summary>
    public override string ToString() {
      if( _useLanguageString == true ) {
        return( XEnum.ToText<TEnum>( _value, _configurationName ) );
      } else {
        return( _value.ToString() );
      }//if
    }//method

  }//class
}//namespace
#endregion
//-----------------------------------------------------------------------------
