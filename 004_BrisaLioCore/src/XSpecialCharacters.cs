/*
 * Maps brace-wrapped tokens such as "{CR}" to the control and markup characters they stand for,
 * and maps those characters back to tokens. Each character is declared as four public members: a
 * token, a byte, a char and a one-character string. The static constructor copies these members
 * into a private list in declaration order. Every lookup method scans that list and takes the
 * first match. ReplaceSymbols expands every token found in a text, while the other methods convert
 * a single value and return null, zero or '\0' when nothing matches.
 */
using System;
using System.Linq;

namespace BrisaLio.Core
{
	/// <summary>
	/// Only static members are declared here, so the list is filled once, before the first member
	/// is used, and is shared by every caller.
	/// </summary>
	public static class XSpecialCharacters
	{
		/// <summary>
		/// Each group of four keeps one character in four forms with the same code. The token is
		/// matched exactly as written, so only the upper-case spelling is recognised by
		/// ReplaceSymbols and SymbolToStringValue.
		/// </summary>
		public const string NUL_Symbol  = "{NUL}";
		public const byte NUL_ByteValue = 0x0000;
		public const char NUL_CharValue = '\x0000';
		/// <summary>
		/// The string forms are static readonly rather than const and are set by field
		/// initializers. These initializers appear before _characters in the source, so they are
		/// assigned before the static constructor reads them.
		/// </summary>
		public static readonly string NUL_StringValue = NUL_CharValue.ToString();

		public const string SOH_Symbol  = "{SOH}";
		public const byte SOH_ByteValue = 0x0001;
		public const char SOH_CharValue = '\x0001';
		public static readonly string SOH_StringValue = SOH_CharValue.ToString();

		public const string STX_Symbol  = "{STX}";
		public const byte STX_ByteValue = 0x0002;
		public const char STX_CharValue = '\x0002';
		public static readonly string STX_StringValue = STX_CharValue.ToString();

		public const string ETX_Symbol  = "{ETX}";
		public const byte ETX_ByteValue = 0x0003;
		public const char ETX_CharValue = '\x0003';
		public static readonly string ETX_StringValue = ETX_CharValue.ToString();

		public const string EOT_Symbol  = "{EOT}";
		public const byte EOT_ByteValue = 0x0004;
		public const char EOT_CharValue = '\x0004';
		public static readonly string EOT_StringValue = EOT_CharValue.ToString();

		public const string ENQ_Symbol  = "{ENQ}";
		public const byte ENQ_ByteValue = 0x0005;
		public const char ENQ_CharValue = '\x0005';
		public static readonly string ENQ_StringValue = ENQ_CharValue.ToString();

		public const string ACK_Symbol  = "{ACK}";
		public const byte ACK_ByteValue = 0x0006;
		public const char ACK_CharValue = '\x0006';
		public static readonly string ACK_StringValue = ACK_CharValue.ToString();

		public const string BEL_Symbol  = "{BEL}";
		public const byte BEL_ByteValue = 0x0007;
		public const char BEL_CharValue = '\x0007';
		public static readonly string BEL_StringValue = BEL_CharValue.ToString();

		public const string BS_Symbol   = "{BS}";
		public const byte BS_ByteValue  = 0x0008;
		public const char BS_CharValue  = '\x0008';
		public static readonly string BS_StringValue = BS_CharValue.ToString();

		public const string TAB_Symbol  = "{TAB}";
		public const byte TAB_ByteValue = 0x0009;
		public const char TAB_CharValue = '\x0009';
		public static readonly string TAB_StringValue = TAB_CharValue.ToString();

		public const string LF_Symbol   = "{LF}";
		public const byte LF_ByteValue  = 0x000A;
		public const char LF_CharValue  = '\x000A';
		public static readonly string LF_StringValue = LF_CharValue.ToString();

		public const string VT_Symbol   = "{VT}";
		public const byte VT_ByteValue  = 0x000B;
		public const char VT_CharValue  = '\x000B';
		public static readonly string VT_StringValue = VT_CharValue.ToString();

		public const string FF_Symbol   = "{FF}";
		public const byte FF_ByteValue  = 0x000C;
		public const char FF_CharValue  = '\x000C';
		public static readonly string FF_StringValue = FF_CharValue.ToString();

		public const string CR_Symbol   = "{CR}";
		public const byte CR_ByteValue  = 0x000D;
		public const char CR_CharValue  = '\x000D';
		public static readonly string CR_StringValue = CR_CharValue.ToString();

		public const string SO_Symbol   = "{SO}";
		public const byte SO_ByteValue  = 0x000E;
		public const char SO_CharValue  = '\x000E';
		public static readonly string SO_StringValue = SO_CharValue.ToString();

		public const string SI_Symbol   = "{SI}";
		public const byte SI_ByteValue  = 0x000F;
		public const char SI_CharValue  = '\x000F';
		public static readonly string SI_StringValue = SI_CharValue.ToString();

		public const string DLE_Symbol  = "{DLE}";
		public const byte DLE_ByteValue = 0x0010;
		public const char DLE_CharValue = '\x0010';
		public static readonly string DLE_StringValue = DLE_CharValue.ToString();

		public const string DC1_Symbol  = "{DC1}";
		public const byte DC1_ByteValue = 0x0011;
		public const char DC1_CharValue = '\x0011';
		public static readonly string DC1_StringValue = DC1_CharValue.ToString();

		public const string DC2_Symbol  = "{DC2}";
		public const byte DC2_ByteValue = 0x0012;
		public const char DC2_CharValue = '\x0012';
		public static readonly string DC2_StringValue = DC2_CharValue.ToString();

		public const string DC3_Symbol  = "{DC3}";
		public const byte DC3_ByteValue = 0x0013;
		public const char DC3_CharValue = '\x0013';
		public static readonly string DC3_StringValue = DC3_CharValue.ToString();

		public const string DC4_Symbol  = "{DC4}";
		public const byte DC4_ByteValue = 0x0014;
		public const char DC4_CharValue = '\x0014';
		public static readonly string DC4_StringValue = DC4_CharValue.ToString();

		public const string NAK_Symbol  = "{NAK}";
		public const byte NAK_ByteValue = 0x0015;
		public const char NAK_CharValue = '\x0015';
		public static readonly string NAK_StringValue = NAK_CharValue.ToString();

		public const string SYN_Symbol  = "{SYN}";
		public const byte SYN_ByteValue = 0x0016;
		public const char SYN_CharValue = '\x0016';
		public static readonly string SYN_StringValue = SYN_CharValue.ToString();

		public const string ETB_Symbol  = "{ETB}";
		public const byte ETB_ByteValue = 0x0017;
		public const char ETB_CharValue = '\x0017';
		public static readonly string ETB_StringValue = ETB_CharValue.ToString();

		public const string CAN_Symbol  = "{CAN}";
		public const byte CAN_ByteValue = 0x0018;
		public const char CAN_CharValue = '\x0018';
		public static readonly string CAN_StringValue = CAN_CharValue.ToString();

		public const string EM_Symbol   = "{EM}";
		public const byte EM_ByteValue  = 0x0019;
		public const char EM_CharValue  = '\x0019';
		public static readonly string EM_StringValue = EM_CharValue.ToString();

		public const string SUB_Symbol  = "{SUB}";
		public const byte SUB_ByteValue = 0x001A;
		public const char SUB_CharValue = '\x001A';
		public static readonly string SUB_StringValue = SUB_CharValue.ToString();

		public const string ESC_Symbol  = "{ESC}";
		public const byte ESC_ByteValue = 0x001B;
		public const char ESC_CharValue = '\x001B';
		public static readonly string ESC_StringValue = ESC_CharValue.ToString();

		public const string FS_Symbol   = "{FS}";
		public const byte FS_ByteValue  = 0x001C;
		public const char FS_CharValue  = '\x001C';
		public static readonly string FS_StringValue = FS_CharValue.ToString();

		public const string GS_Symbol   = "{GS}";
		public const byte GS_ByteValue  = 0x001D;
		public const char GS_CharValue  = '\x001D';
		public static readonly string GS_StringValue = GS_CharValue.ToString();

		public const string RS_Symbol   = "{RS}";
		public const byte RS_ByteValue  = 0x001E;
		public const char RS_CharValue  = '\x001E';
		public static readonly string RS_StringValue = RS_CharValue.ToString();

		public const string US_Symbol   = "{US}";
		public const byte US_ByteValue  = 0x001F;
		public const char US_CharValue  = '\x001F';
		public static readonly string US_StringValue = US_CharValue.ToString();

		/// <summary>
		/// The four entries from here on are printable characters. Their tokens let a double quote,
		/// single quote, ampersand or less-than sign be written inside text that would otherwise
		/// have to escape them.
		/// </summary>
		public const string DQ_Symbol   = "{DQ}";
		public const byte DQ_ByteValue  = 0x0022;
		public const char DQ_CharValue  = '\x0022';
		public static readonly string DQ_StringValue = DQ_CharValue.ToString();

		public const string SQ_Symbol   = "{SQ}";
		public const byte SQ_ByteValue  = 0x0027;
		public const char SQ_CharValue  = '\x0027';
		public static readonly string SQ_StringValue = SQ_CharValue.ToString();

		/// <summary>
		/// The ampersand and less-than entries give the char as a literal, but their byte values
		/// 0x26 and 0x3C are the same codes, so all four forms still agree.
		/// </summary>
		public const string AMP_Symbol  = "{AMP}";
		public const byte AMP_ByteValue = 0x0026;
		public const char AMP_CharValue = '&';
		public static readonly string AMP_StringValue = AMP_CharValue.ToString();

		public const string LT_Symbol   = "{LT}";
		public const byte LT_ByteValue  = 0x003C;
		public const char LT_CharValue  = '<';
		public static readonly string LT_StringValue = LT_CharValue.ToString();

		/// <summary>
		/// DEL (0x7F) is the only entry above the printable range and is added last to the list.
		/// </summary>
		public const string DEL_Symbol  = "{DEL}";
		public const byte DEL_ByteValue = 0x007F;
		public const char DEL_CharValue = '\x007F';
		public static readonly string DEL_StringValue = DEL_CharValue.ToString();

		/// <summary>
		/// Immutable record for one table row. The private setters mean only the constructor
		/// assigns the values, so a row cannot change after _Initialize builds it.
		/// </summary>
		class XSpecialCharacterInfo
		{
			public XSpecialCharacterInfo(string symbol, byte byteValue, char charValue, string stringValue)
			{
				Symbol = symbol;
				ByteValue = byteValue;
				CharValue = charValue;
				StringValue = stringValue;
			}

			public string Symbol { get; private set; }
			public byte ByteValue { get; private set; }
			public char CharValue { get; private set; }
			public string StringValue { get; private set; }
		}

		/// <summary>
		/// Shared lookup table. Only _Initialize adds to it. Its order is the order in which
		/// ReplaceSymbols applies tokens and in which the lookups find their first match.
		/// </summary>
		static System.Collections.Generic.List<XSpecialCharacterInfo> _characters = new System.Collections.Generic.List<XSpecialCharacterInfo>();

		/// <summary>
		/// Runs once, before the first access to any static member that is not a const.
		/// </summary>
		static XSpecialCharacters()
		{
			_Initialize();
		}

		/// <summary>
		/// Adds 37 rows: codes 0x00 to 0x1F, then the quote, apostrophe, ampersand and less-than
		/// entries, then DEL. Every token, byte, char and string is distinct across rows, so each
		/// first-match lookup has at most one possible answer.
		/// </summary>
		static void _Initialize()
		{
			_characters.Add(new XSpecialCharacterInfo(NUL_Symbol,  NUL_ByteValue,  NUL_CharValue,  NUL_StringValue));
			_characters.Add(new XSpecialCharacterInfo(SOH_Symbol,  SOH_ByteValue,  SOH_CharValue,  SOH_StringValue));
			_characters.Add(new XSpecialCharacterInfo(STX_Symbol,  STX_ByteValue,  STX_CharValue,  STX_StringValue));
			_characters.Add(new XSpecialCharacterInfo(ETX_Symbol,  ETX_ByteValue,  ETX_CharValue,  ETX_StringValue));
			_characters.Add(new XSpecialCharacterInfo(EOT_Symbol,  EOT_ByteValue,  EOT_CharValue,  EOT_StringValue));
			_characters.Add(new XSpecialCharacterInfo(ENQ_Symbol,  ENQ_ByteValue,  ENQ_CharValue,  ENQ_StringValue));
			_characters.Add(new XSpecialCharacterInfo(ACK_Symbol,  ACK_ByteValue,  ACK_CharValue,  ACK_StringValue));
			_characters.Add(new XSpecialCharacterInfo(BEL_Symbol,  BEL_ByteValue,  BEL_CharValue,  BEL_StringValue));
			_characters.Add(new XSpecialCharacterInfo(BS_Symbol,   BS_ByteValue,   BS_CharValue,   BS_StringValue));
			_characters.Add(new XSpecialCharacterInfo(TAB_Symbol,  TAB_ByteValue,  TAB_CharValue,  TAB_StringValue));
			_characters.Add(new XSpecialCharacterInfo(LF_Symbol,   LF_ByteValue,   LF_CharValue,   LF_StringValue));
			_characters.Add(new XSpecialCharacterInfo(VT_Symbol,   VT_ByteValue,   VT_CharValue,   VT_StringValue));
			_characters.Add(new XSpecialCharacterInfo(FF_Symbol,   FF_ByteValue,   FF_CharValue,   FF_StringValue));
			_characters.Add(new XSpecialCharacterInfo(CR_Symbol,   CR_ByteValue,   CR_CharValue,   CR_StringValue));
			_characters.Add(new XSpecialCharacterInfo(SO_Symbol,   SO_ByteValue,   SO_CharValue,   SO_StringValue));
			_characters.Add(new XSpecialCharacterInfo(SI_Symbol,   SI_ByteValue,   SI_CharValue,   SI_StringValue));
			_characters.Add(new XSpecialCharacterInfo(DLE_Symbol,  DLE_ByteValue,  DLE_CharValue,  DLE_StringValue));
			_characters.Add(new XSpecialCharacterInfo(DC1_Symbol,  DC1_ByteValue,  DC1_CharValue,  DC1_StringValue));
			_characters.Add(new XSpecialCharacterInfo(DC2_Symbol,  DC2_ByteValue,  DC2_CharValue,  DC2_StringValue));
			_characters.Add(new XSpecialCharacterInfo(DC3_Symbol,  DC3_ByteValue,  DC3_CharValue,  DC3_StringValue));
			_characters.Add(new XSpecialCharacterInfo(DC4_Symbol,  DC4_ByteValue,  DC4_CharValue,  DC4_StringValue));
			_characters.Add(new XSpecialCharacterInfo(NAK_Symbol,  NAK_ByteValue,  NAK_CharValue,  NAK_StringValue));
			_characters.Add(new XSpecialCharacterInfo(SYN_Symbol,  SYN_ByteValue,  SYN_CharValue,  SYN_StringValue));
			_characters.Add(new XSpecialCharacterInfo(ETB_Symbol,  ETB_ByteValue,  ETB_CharValue,  ETB_StringValue));
			_characters.Add(new XSpecialCharacterInfo(CAN_Symbol,  CAN_ByteValue,  CAN_CharValue,  CAN_StringValue));
			_characters.Add(new XSpecialCharacterInfo(EM_Symbol,   EM_ByteValue,   EM_CharValue,   EM_StringValue));
			_characters.Add(new XSpecialCharacterInfo(SUB_Symbol,  SUB_ByteValue,  SUB_CharValue,  SUB_StringValue));
			_characters.Add(new XSpecialCharacterInfo(ESC_Symbol,  ESC_ByteValue,  ESC_CharValue,  ESC_StringValue));
			_characters.Add(new XSpecialCharacterInfo(FS_Symbol,   FS_ByteValue,   FS_CharValue,   FS_StringValue));
			_characters.Add(new XSpecialCharacterInfo(GS_Symbol,   GS_ByteValue,   GS_CharValue,   GS_StringValue));
			_characters.Add(new XSpecialCharacterInfo(RS_Symbol,   RS_ByteValue,   RS_CharValue,   RS_StringValue));
			_characters.Add(new XSpecialCharacterInfo(US_Symbol,   US_ByteValue,   US_CharValue,   US_StringValue));

			// These printable entries come after the control codes, so ReplaceSymbols expands them
			// after every control-code token.
			_characters.Add(new XSpecialCharacterInfo(DQ_Symbol,   DQ_ByteValue,   DQ_CharValue,   DQ_StringValue));
			_characters.Add(new XSpecialCharacterInfo(SQ_Symbol,   SQ_ByteValue,   SQ_CharValue,   SQ_StringValue));
			_characters.Add(new XSpecialCharacterInfo(AMP_Symbol,  AMP_ByteValue,  AMP_CharValue,  AMP_StringValue));
			_characters.Add(new XSpecialCharacterInfo(LT_Symbol,   LT_ByteValue,   LT_CharValue,   LT_StringValue));

			_characters.Add(new XSpecialCharacterInfo(DEL_Symbol,  DEL_ByteValue,  DEL_CharValue,  DEL_StringValue));
		}

		/// <summary>
		/// Applies one StringBuilder.Replace per table row. Each call replaces every ordinal,
		/// case-sensitive occurrence of that row's token. For example, "A{CR}{LF}B" becomes "A",
		/// carriage return, line feed, "B", while "{cr}" and "{XYZ}" are left as written. A
		/// replacement inserts a character that is neither a brace nor a letter, so it cannot
		/// combine with nearby text to form a new token for a later row. A null source gives an
		/// empty builder and therefore returns "".
		/// </summary>
		public static string ReplaceSymbols(string source)
		{
			var s = new System.Text.StringBuilder(source);

			foreach (XSpecialCharacterInfo c in _characters)
			{
				s.Replace(c.Symbol, c.StringValue);
			}
			
			return s.ToString();
		}

		/// <summary>
		/// Compares the token exactly, without changing its case. "{LF}" returns a string holding
		/// the single line-feed character, but "{lf}", an unknown token or null returns null.
		/// </summary>
		public static string SymbolToStringValue(string symbol)
		{
			var c = _characters.Where(item => item.Symbol == symbol).FirstOrDefault();
			return (c == null) ? null : c.StringValue;
		}

		/// <summary>
		/// Upper-cases the input before comparing, so "{lf}" becomes "{LF}" and yields 0x0A. The
		/// input must not be null, because ToUpper is called on it. An unknown token returns 0, the
		/// same value "{NUL}" returns, so the result alone does not show whether the token matched.
		/// </summary>
		public static byte SymbolToByteValue(string symbol)
		{
			var c =  _characters.Where(item => item.Symbol == symbol.ToUpper()).FirstOrDefault();
			return (c == null) ? (byte)0 : c.ByteValue;
		}

		/// <summary>
		/// Works like SymbolToByteValue. It upper-cases the input, requires a non-null token, and
		/// returns '\0' both for "{NUL}" and for any token that is not in the table.
		/// </summary>
		public static char SymbolToCharValue(string symbol)
		{
			var c =  _characters.Where(item => item.Symbol == symbol.ToUpper()).FirstOrDefault();
			return (c == null) ? '\0' : c.CharValue;
		}

		/// <summary>
		/// Compares the whole string, so only a one-character string can match. A string holding
		/// just a tab returns "{TAB}", while "\r\n", the empty string or null returns null.
		/// </summary>
		public static string StringValueToSymbol(string stringValue)
		{
			var c = _characters.Where(item => item.StringValue == stringValue).FirstOrDefault();
			return (c == null) ? null : c.Symbol;
		}

		/// <summary>
		/// Returns the upper-case token for a byte in the table. For example, 0x1B gives "{ESC}",
		/// and any byte outside the 37 listed codes, such as 0x41, gives null.
		/// </summary>
		public static string ByteValueToSymbol(byte byteValue)
		{
			var c = _characters.Where(item => item.ByteValue == byteValue).FirstOrDefault();
			return (c == null) ? null : c.Symbol;
		}

		/// <summary>
		/// Compares the char against each row's char value. For example, '&amp;' gives "{AMP}",
		/// while a letter, a digit or any char not in the table gives null.
		/// </summary>
		public static string CharValueToSymbol(char charValue)
		{
			var c = _characters.Where(item => item.CharValue == charValue).FirstOrDefault();
			return (c == null) ? null : c.Symbol;
		}
	}
}
