/*
 * Turns enum values into display text and tests flag bits. ToText looks up text for each value
 * through XLanguage.Fetch; flags enums are split into single set bits first, and each bit's text
 * is joined into one string. _ToFlagBits widens any enum value to ulong so ToText and FlagSet can
 * share one bitwise path. IsFlagSet does the same test differently, through delegates keyed by
 * underlying type that the static constructor registers before any call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using BrisaLio.Core.Configuration;
using BrisaLio.Core.Strings;

namespace BrisaLio.Core {
  public static class XEnum {
    // Cache of converter delegates
    public static Dictionary<Type, Func<object, object, bool>> flagDictionary;

    public static string ToText<TEnum>( this TEnum enumValue ) where TEnum : struct, IConvertible {
      return enumValue.ToText("BrisaLio.Core.Configuration.DefaultName");
    }//method

    /// <summary>
    /// The lookup key is the enum type's full name plus the value name, and the plain value name is
    /// passed as the third argument to XLanguage.Fetch.
    /// </summary>
    public static string ToText<TEnum>( this TEnum enumValue, string configurationName ) where TEnum : struct, IConvertible {

      if( Attribute.IsDefined(typeof(TEnum), typeof(FlagsAttribute), false) == true ) {
				ulong enumFlagValues = _ToFlagBits( enumValue );
        // A flags value of zero has no set bits to split, so it is looked up as a single name, the
        // same way a non-flags enum is.
        if( enumFlagValues == 0 ) {
          return( XLanguage.Fetch(configurationName, _GetFullEnumValueName(typeof(TEnum), enumValue.ToString()), enumValue.ToString()) );
        } else {

          StringBuilder sb = new StringBuilder();

          int currentBit = 0;
          // Walks the bits from bit 0 upward, clearing each set bit, until none are left. For
          // example, value 5 yields bit value 1 and then 4, and each bit's text is appended with a
          // comma argument.
          while( enumFlagValues > 0 ) {

            ulong bitValue = enumFlagValues & ( (ulong)Math.Pow(2, currentBit) );
            if( bitValue > 0 ) {

              //subtract out value of the bit
              enumFlagValues -= bitValue;

              //convert to enum
              TEnum actualBit = (TEnum)Enum.ToObject( typeof(TEnum), bitValue );

              //add to string
              string enumValueText = actualBit.ToString();
              sb.AppendField( ",", XLanguage.Fetch(configurationName, _GetFullEnumValueName(typeof(TEnum), enumValueText), enumValueText) );

            }//if bit set

            currentBit++;

          }//while

          return( sb.ToString() );

        }//else
      } else {
        return( XLanguage.Fetch(configurationName, _GetFullEnumValueName(typeof(TEnum), enumValue.ToString()), enumValue.ToString()) );
      }//else

    }//method

    /// <summary>Converts the enumeration type to its underlying integral.</summary>
    /// <param name="enumValue">The enumeration value.</param>
    /// <returns>The integer representation of the enumeration value.</returns>
    /// <exception cref="ArgumentException">Thrown when failure to convert enumeration type to integer.</exception>
    public static int ToInt32<TEnum>( this TEnum enumValue ) where TEnum : struct, IConvertible {

			if ( typeof( TEnum ).IsEnum == false ) {
        throw new ArgumentException( "Generic type TEnum is not an enumerated type.", "enumValue" );
      }//if

      //get base value enum is typically the root for an enum
      TEnum enumBaseValue = (TEnum)Enum.ToObject( typeof( TEnum ), enumValue );

      return Convert.ToInt32( enumBaseValue );

    }//method

    private static string _GetFullEnumValueName( Type type, string valueText ) {
      return( string.Format("{0}.{1}", type.FullName, valueText) );
    }//method

    private static ulong _ToFlagBits<TEnum>( TEnum value ) where TEnum : struct, IConvertible {
      // Signed values are cast to the unsigned type of the same width before widening, so a
      // negative value keeps only its own bits. For example, Int16 -1 gives 0xFFFF, not 64 set
      // bits. Unsigned types take the default branch.
      switch( value.GetTypeCode() ) {
        case TypeCode.SByte: return unchecked( (byte)value.ToSByte(CultureInfo.InvariantCulture) );
        case TypeCode.Int16: return unchecked( (ushort)value.ToInt16(CultureInfo.InvariantCulture) );
        case TypeCode.Int32: return unchecked( (uint)value.ToInt32(CultureInfo.InvariantCulture) );
        case TypeCode.Int64: return unchecked( (ulong)value.ToInt64(CultureInfo.InvariantCulture) );
        default: return value.ToUInt64(CultureInfo.InvariantCulture);
      }//switch
    }//method

		/// <summary>
		/// Is true only when every bit of enumFlag is also set in enumFlags. For example, flags 6
		/// and flag 2 give 6 &amp; 2 = 2, so the result is true. A zero flag is always reported as
		/// set.
		/// </summary>
		public static bool FlagSet<TEnum>(this TEnum enumFlags, TEnum enumFlag) where TEnum : struct, IConvertible {
			ulong flags = _ToFlagBits(enumFlags);
			ulong flag = _ToFlagBits(enumFlag);
			return (flags & flag) == flag;
		}

    static XEnum() {
      flagDictionary = new Dictionary<Type,Func<object,object,bool>>();

      flagDictionary.Add(typeof(Int32),
          (a, b) => ((Int32)a & (Int32)b) == (Int32)b);
      flagDictionary.Add(typeof(SByte),
          (a, b) => ((SByte)a & (SByte)b) == (SByte)b);
      flagDictionary.Add(typeof(Byte),
          (a, b) => ((Byte)a & (Byte)b) == (Byte)b);
      flagDictionary.Add(typeof(Int16),
          (a, b) => ((Int16)a & (Int16)b) == (Int16)b);
      flagDictionary.Add(typeof(UInt16),
          (a, b) => ((UInt16)a & (UInt16)b) == (UInt16)b);
      flagDictionary.Add(typeof(UInt32),
          (a, b) => ((UInt32)a & (UInt32)b) == (UInt32)b);
      flagDictionary.Add(typeof(Int64),
          (a, b) => ((Int64)a & (Int64)b) == (Int64)b);
      flagDictionary.Add(typeof(UInt64),
          (a, b) => ((UInt64)a & (UInt64)b) == (UInt64)b);
      flagDictionary.Add(typeof(Char),
          (a, b) => ((Char)a & (Char)b) == (Char)b);
    }

    /// <summary>
    /// Picks the delegate by the enum's underlying type. Any type with no registered delegate ends
    /// in the ArgumentException below.
    /// </summary>
    public static bool IsFlagSet<T>(this T value, T flags) where T : struct {
      Type enumType = typeof(T);
      Type numberType = Enum.GetUnderlyingType(enumType);

      Func<object, object, bool> converter;
      flagDictionary.TryGetValue(numberType, out converter);

      if( converter != null ) {
        return converter(value, flags);
      }
      throw new ArgumentException("Unknown enum underlying type " + numberType.Name + ".");
    }

    private static bool Box<T>(object value, object flags, Func<T, T, bool> op) {
      return op((T)value, (T)flags);
    }

  }//class
}//namespace
