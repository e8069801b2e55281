/*
 * Extension methods on StringBuilder that replace, search, pad and split its text, with most of
 * the splitting treating the text as a row of delimiter-separated fields. Many members copy the
 * builder into a string with ToString and delegate to the matching string method, so each of those
 * calls builds a full copy; IndexOf and the char GetFieldCount instead walk the builder by index.
 * Field reads, writes and removals go through the private _GetFieldParameters, which turns a
 * zero-based field number into a start index and length by repeated IndexOf calls, using a count
 * from GetFieldCount. The justify methods only add padding and leave text already at or beyond the
 * width unchanged, and the Set variants first replace the contents through Set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BrisaLio.Core.Strings {
    public static class XStringBuilderExtensions {

        /// <summary>
        /// Clear before Append makes this a replace rather than an append; a null text leaves the
        /// builder empty, since Append with a null string adds nothing.
        /// </summary>
        public static void Set(this StringBuilder stb, string text) {
            stb.Clear();
            stb.Append(text);
        }

        /// <summary>
        /// A null suffix returns false before string.EndsWith is reached; the comparison runs on a
        /// fresh copy of the text with string.EndsWith's default culture-sensitive rules.
        /// </summary>
        public static bool EndsWith(this StringBuilder stb, string text) {
            if (text == null)
                return false;
            return stb.ToString().EndsWith(text);
        }

        /// <summary>
        /// On an empty builder the index is -1 and the indexer throws, which is why the char
        /// AppendField tests Length before calling this.
        /// </summary>
        public static char GetLastChar(this StringBuilder stb) {
            return stb[stb.Length - 1];
        }

        /// <summary>
        /// Throws on an empty builder for the same reason as GetLastChar.
        /// </summary>
        public static char GetFirstChar(this StringBuilder stb) {
            return stb[0];
        }

        public static void SetFromCharArray(this StringBuilder stb, char[] characters) {
            stb.Set(new string(characters));
        }

        public static char[] ToCharArray(this StringBuilder stb) {
            return stb.ToString().ToCharArray();
        }

        /// <summary>
        /// The whole text is copied before slicing, so the cost follows the builder length, not
        /// characterCount.
        /// </summary>
        public static char[] ToCharArray(this StringBuilder stb, int startIndex, int characterCount) {
            return stb.ToString().ToCharArray(startIndex, characterCount);
        }

        /// <summary>
        /// Decodes the bytes with the given encoding and replaces the contents; ToByteArray below
        /// encodes the current text with the encoding it is given.
        /// </summary>
        public static void SetFromByteArray(this StringBuilder stb, byte[] bytes, Encoding encoding) {
            stb.Set(encoding.GetString(bytes));
        }

        public static byte[] ToByteArray(this StringBuilder stb, Encoding encoding) {
            return encoding.GetBytes(stb.ToString());
        }

        /// <summary>
        /// Each LastIndexOf and LastIndexOfAny overload copies the text and returns the string
        /// method's result, so index meaning, ranges and exceptions follow the string rules, and
        /// the string-value overloads compare culture-sensitively.
        /// </summary>
        public static int LastIndexOf(this StringBuilder stb, char value) {
            return stb.ToString().LastIndexOf(value);
        }

        public static int LastIndexOf(this StringBuilder stb, string value) {
            return stb.ToString().LastIndexOf(value);
        }

        public static int LastIndexOf(this StringBuilder stb, char value, int startIndex) {
            return stb.ToString().LastIndexOf(value, startIndex);
        }

        public static int LastIndexOf(this StringBuilder stb, string value, int startIndex) {
            return stb.ToString().LastIndexOf(value, startIndex);
        }

        public static int LastIndexOf(this StringBuilder stb, char value, int startIndex, int characterCount) {
            return stb.ToString().LastIndexOf(value, startIndex, characterCount);
        }

        public static int LastIndexOf(this StringBuilder stb, string value, int startIndex, int characterCount) {
            return stb.ToString().LastIndexOf(value, startIndex, characterCount);
        }

        public static int LastIndexOfAny(this StringBuilder stb, char[] characters) {
            return stb.ToString().LastIndexOfAny(characters);
        }

        public static int LastIndexOfAny(this StringBuilder stb, char[] characters, int startIndex) {
            return stb.ToString().LastIndexOfAny(characters, startIndex);
        }

        public static int LastIndexOfAny(this StringBuilder stb, char[] characters, int startIndex, int characterCount) {
            return stb.ToString().LastIndexOfAny(characters, startIndex, characterCount);
        }


        /// <summary>
        /// Replace returns the same builder, so removal chains with other calls and clears every
        /// occurrence in one pass.
        /// </summary>
        public static StringBuilder FindRemoveAll(this StringBuilder stb, char charToRemove) {
            return stb.Replace(charToRemove.ToString(), "");
        }

        public static StringBuilder FindRemoveAll(this StringBuilder stb, string stringToRemove) {
            return stb.Replace(stringToRemove, "");
        }


        /// <summary>
        /// Zero returns early; otherwise count is clamped, so "hello" with 3 starts at index 2 and
        /// gives "llo", and a count of 10 is clamped to 5 and returns the whole text.
        /// </summary>
        public static string Right(this StringBuilder stb, int count) {
            XArgumentChecker.ThrowIfLessThanZero(count, "count");
            if (count == 0)
                return string.Empty;
            count = Math.Min(count, stb.Length);
            return stb.Substring(stb.Length - count);
        }

        /// <summary>
        /// The string Left clamps characterCount to the length, so an oversized count returns all
        /// the text.
        /// </summary>
        public static string Left(this StringBuilder stb, int characterCount) {
            return stb.ToString().Left(characterCount);
        }

        /// <summary>
        /// ToString with a range copies only that range; indexes outside the builder make it throw.
        /// </summary>
        public static string Substring(this StringBuilder stb, int startIndex, int characterCount) {
            return stb.ToString(startIndex, characterCount);
        }

        /// <summary>
        /// Takes everything from startIndex to the end; a startIndex equal to Length yields an
        /// empty string.
        /// </summary>
        public static string Substring(this StringBuilder stb, int startIndex) {
            return stb.ToString(startIndex, stb.Length - startIndex);
        }

        public static void LeftJustify(this StringBuilder stb, int totalWidth) {
            stb.LeftJustify(totalWidth, ' ');
        }

        /// <summary>
        /// Padding is appended so the text stays at the left: "ab" at width 5 gains three padding
        /// characters after it, and a width at or below the current length neither pads nor
        /// truncates.
        /// </summary>
        public static void LeftJustify(this StringBuilder stb, int totalWidth, char padding) {
            XArgumentChecker.ThrowIfLessThanZero(totalWidth, "totalWidth");
            int difference = totalWidth - stb.Length;
            if (difference > 0)
                stb.Append(padding, difference);
        }

        public static StringBuilder SetLeftJustify(this StringBuilder stb, string text, int totalWidth) {
            return stb.SetLeftJustify(text, totalWidth, ' ');
        }

        /// <summary>
        /// Replaces the contents, pads them, and returns the builder for chaining.
        /// </summary>
        public static StringBuilder SetLeftJustify(this StringBuilder stb, string text, int totalWidth, char padding) {
            stb.Set(text);
            stb.LeftJustify(totalWidth, padding);
            return stb;
        }

        public static void RightJustify(this StringBuilder stb, int totalWidth) {
            stb.RightJustify(totalWidth, ' ');
        }

        /// <summary>
        /// Inserting at index 0 shifts the text right: "ab" at width 5 gets three leading padding
        /// characters.
        /// </summary>
        public static void RightJustify(this StringBuilder stb, int totalWidth, char padding) {
            XArgumentChecker.ThrowIfLessThanZero(totalWidth, "totalWidth");
            int difference = totalWidth - stb.Length;
            if (difference > 0)
                stb.Insert(0, new string(padding, difference));
        }

        public static StringBuilder SetRightJustify(this StringBuilder stb, string text, int totalWidth) {
            return stb.SetRightJustify(text, totalWidth, ' ');
        }

        /// <summary>
        /// The difference test repeats the one inside RightJustify; text already at least
        /// totalWidth wide is simply left as set.
        /// </summary>
        public static StringBuilder SetRightJustify(this StringBuilder stb, string text, int totalWidth, char padding) {
            XArgumentChecker.ThrowIfLessThanZero(totalWidth, "totalWidth");
            stb.Set(text);
            int difference = totalWidth - stb.Length;
            if (difference > 0)
                stb.RightJustify(totalWidth, padding);
            return stb;
        }

        public static void CenterJustify(this StringBuilder stb, int totalWidth) {
            stb.CenterJustify(totalWidth, ' ');
        }

        /// <summary>
        /// An odd leftover goes to the left: "ab" at width 7 gives difference 5, so 3 padding
        /// characters are inserted before the text and 2 appended after it.
        /// </summary>
        public static void CenterJustify(this StringBuilder stb, int totalWidth, char padding) {
            XArgumentChecker.ThrowIfLessThanZero(totalWidth, "totalWidth");
            int difference = totalWidth - stb.Length;
            if (difference > 0) {
                stb.Insert(0, new string(padding, difference / 2 + difference % 2));
                stb.Append(padding, difference / 2);
            }
        }

        public static StringBuilder SetCenterJustify(this StringBuilder stb, string text, int totalWidth) {
            return stb.SetCenterJustify(text, totalWidth, ' ');
        }

        /// <summary>
        /// Replaces the contents and then centers them; text already as wide as totalWidth skips
        /// CenterJustify.
        /// </summary>
        public static StringBuilder SetCenterJustify(this StringBuilder stb, string text, int totalWidth, char padding) {
            stb.Set(text);
            int difference = totalWidth - stb.Length;
            if (difference > 0)
                stb.CenterJustify(totalWidth, padding);
            return stb;
        }

        /// <summary>
        /// Ordinal character-by-character search that reads the builder without copying it; on a
        /// first-character hit it extends matched while characters agree and returns i only when
        /// all of value matched. Example: "abcab" with "ab" from index 1 gives maxSearchLength 4;
        /// positions 1 and 2 fail on the first character, and position 3 matches both and returns
        /// 3. GetFieldCount and _GetFieldParameters rely on this method.
        /// </summary>
        public static int IndexOf(this StringBuilder sb, string value, int startIndex) {
            var matched = 0;
            var length = value.Length;
            var maxSearchLength = sb.Length - length + 1;
            // Stopping at Length - value.Length + 1 keeps sb[i + matched] inside the builder while a
            // match is being compared.
            for (var i = startIndex; i < maxSearchLength; ++i) {
                if (sb[i] == value[0]) {
                    matched = 1;
                    while ((matched < length) && (sb[i + matched] == value[matched])) {
                        matched++;
                    }

                    if (matched == length) {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// The IndexOfAny overloads copy the text and follow string.IndexOfAny for ranges and
        /// results.
        /// </summary>
        public static int IndexOfAny(this StringBuilder stb, char[] characters) {
            return stb.ToString().IndexOfAny(characters);
        }

        public static int IndexOfAny(this StringBuilder stb, char[] characters, int startIndex) {
            return stb.ToString().IndexOfAny(characters, startIndex);
        }

        public static int IndexOfAny(this StringBuilder stb, char[] characters, int startIndex, int characterCount) {
            return stb.ToString().IndexOfAny(characters, startIndex, characterCount);
        }




        /// <summary>
        /// This default form never forces a delimiter onto an empty builder, so the first field
        /// gets no leading delimiter.
        /// </summary>
        public static StringBuilder AppendField(this StringBuilder stb, char delimiter, string field) {
            return AppendField(stb, delimiter, field, false);
        }

        /// <summary>
        /// A delimiter is added when forced, or when the builder is non-empty and does not already
        /// end with it, so "a" plus "b" gives "a,b" and "a," plus "b" also gives "a,b" without a
        /// doubled delimiter.
        /// </summary>
        public static StringBuilder AppendField(this StringBuilder stb, char delimiter, string field, bool allowAppendToEmptyField) {
            if ((allowAppendToEmptyField == true) || ((stb.Length >= 1) && (stb.GetLastChar() != delimiter)))
                stb.Append(delimiter);
            return stb.Append(field);
        }

        public static StringBuilder AppendField(this StringBuilder stb, string delimiter, string field) {
            return stb.AppendField(delimiter, field, false);
        }

        /// <summary>
        /// A non-empty builder shorter than the delimiter cannot end with it and always gets one; a
        /// longer builder compares its tail through Right. With "::", "x" plus "y" and "x::" plus
        /// "y" both give "x::y", and an empty builder gets the field alone.
        /// </summary>
        public static StringBuilder AppendField(this StringBuilder stb, string delimiter, string field, bool allowAppendToEmptyField) {
            XArgumentChecker.ThrowIfNullOrEmpty(delimiter, "delimiter");

            if (allowAppendToEmptyField == true) {
                stb.Append(delimiter);
            } else if ((stb.Length < delimiter.Length) && (stb.Length > 0)) {
                stb.Append(delimiter);
            } else if ((stb.Length >= delimiter.Length) && (stb.Right(delimiter.Length) != delimiter)) {
                stb.Append(delimiter);
            }

            return stb.Append(field);
        }

        /// <summary>
        /// The char overloads turn the delimiter into a one-character string, so they follow the
        /// string AppendField rules.
        /// </summary>
        public static StringBuilder AppendFields(this StringBuilder stb, char delimiter, IEnumerable<string> fields) {
            return stb.AppendFields(delimiter.ToString(), fields, false);
        }

        public static StringBuilder AppendFields(this StringBuilder stb, string delimiter, IEnumerable<string> fields) {
            return stb.AppendFields(delimiter, fields, false);
        }

        public static StringBuilder AppendFields(this StringBuilder stb, char delimiter, IEnumerable<string> fields, bool allowAppendToEmptyField) {
            return stb.AppendFields(delimiter.ToString(), fields, allowAppendToEmptyField);
        }

        /// <summary>
        /// Every field passes through AppendField, so with allowAppendToEmptyField false an empty
        /// field adds no extra delimiter: "a", "", "b" produce "a,b". With it true, every field
        /// including the first gets a delimiter, giving ",a,,b".
        /// </summary>
        public static StringBuilder AppendFields(this StringBuilder stb, string delimiter, IEnumerable<string> fields, bool allowAppendToEmptyField) {
            foreach (var field in fields)
                stb.AppendField(delimiter, field, allowAppendToEmptyField);
            return stb;
        }

        public static StringBuilder SetField(this StringBuilder stb, char delimiter, int fieldNumber, string fieldText) {
            return stb.SetField(delimiter.ToString(), fieldNumber, fieldText);
        }

        public static StringBuilder SetField(this StringBuilder stb, string delimiter, int fieldNumber, string fieldText) {
            // A null text is treated as empty so it can be inserted or appended.
            if (fieldText == null)
                fieldText = string.Empty;
            // Counting with countSingleEmptyField true makes an empty builder one field, so
            // setting field 0 there inserts the text at index 0.
            var fieldCount = stb.GetFieldCount(delimiter, true);
            // Past the end, the loop pads with delimiters up to fieldNumber and the forced
            // AppendField adds one more before the text. Example: "a" (one field) with field 3 set
            // to "x" becomes "a,," after the loop and then "a,,,x", whose field 3 is "x".
            if (fieldNumber >= fieldCount) {
                for (; fieldNumber > fieldCount; fieldCount++) {
                    stb.Append(delimiter);
                }
                stb.AppendField(delimiter, fieldText, true);
                return stb;
            }
            var startIndex = -1;
            var characterCount = -1;
            // Within range, the existing field span is removed and the new text inserted at the
            // same start, so neighbouring fields and delimiters stay in place.
            if (stb._GetFieldParameters(delimiter, fieldNumber, fieldCount, out startIndex, out characterCount) == false)
                throw new Exception("XDelimitedStringBuilder.GetFieldParameters() returned false.");
            stb.Remove(startIndex, characterCount);
            stb.Insert(startIndex, fieldText);
            return stb;
        }

        public static StringBuilder RemoveField(this StringBuilder stb, char delimiter, int fieldNumber) {
            return stb.RemoveField(delimiter.ToString(), fieldNumber);
        }

        public static StringBuilder RemoveField(this StringBuilder stb, string delimiter, int fieldNumber) {
            var fieldCount = stb.GetFieldCount(delimiter);
            // Counting without countSingleEmptyField gives an empty builder zero fields, so it and
            // any out-of-range field number leave the builder unchanged.
            if (fieldNumber >= fieldCount)
                return stb;
            var startIndex = -1;
            var characterCount = -1;
            if (stb._GetFieldParameters(delimiter, fieldNumber, fieldCount, out startIndex, out characterCount) == false)
                throw new Exception("Extension Method StringBuilder._GetFieldParameters() returned false.");
            var removeCount = 0;
            if (startIndex == -1)
                return stb;
            // Along with the field one adjacent delimiter goes: the one after the first field,
            // otherwise the one before. Example "a,b,c": field 0 removes "a," leaving "b,c"; field
            // 1 spans index 2, length 1, so the start moves back to 1 and two characters go,
            // leaving "a,c"; field 2 leaves "a,b". A lone field is removed without touching any
            // delimiter.
            if (startIndex == 0) {
                if (fieldCount == 1) {
                    removeCount = characterCount;
                } else {
                    removeCount = characterCount + delimiter.Length;
                }
            } else {
                startIndex -= delimiter.Length;
                removeCount = characterCount + delimiter.Length;
            }
            stb.Remove(startIndex, removeCount);
            return stb;
        }

        public static int GetFieldCount(this StringBuilder stb, char delimiter) {
            return stb.GetFieldCount(delimiter, false);
        }

        /// <summary>
        /// This overload counts delimiter characters by scanning every index (length 1 makes
        /// maxSearchLength equal Length), so "a,b,c" yields 2 here while the string overload yields
        /// 3; with countSingleEmptyField, non-empty text without a delimiter counts as 1.
        /// </summary>
        public static int GetFieldCount(this StringBuilder stb, char delimiter, bool countSingleEmptyField) {
            var fieldCount = 0;
            var length = 1;
            var maxSearchLength = stb.Length - length + 1;
            for (var i = 0; i < maxSearchLength; i++) {
                if (stb[i] == delimiter) {
                    fieldCount++;
                }
            }
            if (countSingleEmptyField == true)
                if ((fieldCount == 0) && (stb.Length > 0))
                    fieldCount = 1;
            return fieldCount;
        }

        public static int GetFieldCount(this StringBuilder stb, string delimiter) {
            return stb.GetFieldCount(delimiter, false);
        }

        /// <summary>
        /// The count starts at 1 because n delimiters separate n+1 fields. After each hit the
        /// search jumps past the delimiter, so "aaa" with "aa" counts one hit, and a delimiter
        /// ending the text still adds its empty last field: "a,b,c" gives 3 and "a," gives 2. Empty
        /// text counts 1, reset to 0 unless countSingleEmptyField is set.
        /// </summary>
        public static int GetFieldCount(this StringBuilder stb, string delimiter, bool countSingleEmptyField) {
            XArgumentChecker.ThrowIfNullOrEmpty(delimiter, "delimiter");
            var fieldCount = 1;
            var length = delimiter.Length;
            var startIndex = stb.IndexOf(delimiter, 0);
            while (startIndex != -1) {
                fieldCount++;
                startIndex += length;
                if (startIndex >= stb.Length)
                    break;
                startIndex = stb.IndexOf(delimiter, startIndex);
            }
            if (countSingleEmptyField == false)
                if ((fieldCount == 1) && (stb.Length == 0))
                    fieldCount = 0;
            return fieldCount;
        }

        public static string GetField(this StringBuilder stb, char delimiter, int fieldNumber) {
            return stb.GetField(delimiter.ToString(), fieldNumber);
        }

        /// <summary>
        /// A field past the end and a genuinely empty field both come back as an empty string.
        /// </summary>
        public static string GetField(this StringBuilder stb, string delimiter, int fieldNumber) {
            var startIndex = -1;
            var characterCount = -1;
            if (stb._GetFieldParameters(delimiter, fieldNumber, out startIndex, out characterCount) == false)
                return string.Empty;
            return stb.Substring(startIndex, characterCount);
        }

        public static IEnumerable<string> GetFields(this StringBuilder stb, char delimiter, bool excludeEmptyFields) {
            return stb.GetFields(delimiter.ToString(), excludeEmptyFields);
        }

        /// <summary>
        /// The buffer is sized for every field, and skipped empty fields leave slots unused, so a
        /// shorter copy is returned in that case. Example "a,,b" excluding empties: three fields,
        /// two kept, arrayIndex 2 is below 3, so ["a", "b"] is copied out; with nothing skipped the
        /// buffer itself is returned.
        /// </summary>
        public static IEnumerable<string> GetFields(this StringBuilder stb, string delimiter, bool excludeEmptyFields) {
            var fieldCount = stb.GetFieldCount(delimiter);
            var buffer = new string[fieldCount];
            var startIndex = -1;
            var characterCount = -1;
            var arrayIndex = 0;
            int i;
            for (i = 0; i < fieldCount; i++) {
                if (stb._GetFieldParameters(delimiter, i, fieldCount, out startIndex, out characterCount) == false) {
                    if (excludeEmptyFields == false)
                        buffer[arrayIndex++] = string.Empty;
                } else if ((characterCount > 0) || ((characterCount == 0) && (excludeEmptyFields == false))) {
                    buffer[arrayIndex++] = stb.Substring(startIndex, characterCount);
                }
            }
            if (arrayIndex >= i)
                return buffer;
            var finalBuffer = new string[arrayIndex];
            for (i = 0; i < arrayIndex; i++)
                finalBuffer[i] = buffer[i];
            return finalBuffer;
        }

        public static IEnumerable<T> GetFields<T>(this StringBuilder stb, char delimiter, bool excludeEmptyFields) where T : struct {
            return stb.GetFields<T>(delimiter.ToString(), excludeEmptyFields);
        }

        /// <summary>
        /// Conversion runs lazily inside Select with Convert.ChangeType and the current culture, so
        /// a bad value throws only during enumeration; an empty field kept for a numeric T makes
        /// ChangeType throw.
        /// </summary>
        public static IEnumerable<T> GetFields<T>(this StringBuilder stb, string delimiter, bool excludeEmptyFields) where T : struct {
            var strfields = stb.GetFields(delimiter, excludeEmptyFields);
            return strfields.Select(f => (T) Convert.ChangeType(f, typeof(T)));
        }

        /// <summary>
        /// Always starts at index 0 and discards the updated index, so only the first delimited
        /// field is returned.
        /// </summary>
        public static string GetDelimitedField(this StringBuilder stb, string startDelimiter, string endDelimiter) {
            var startIndex = 0;
            return stb.GetNextDelimitedField(startDelimiter, endDelimiter, ref startIndex);
        }

        /// <summary>
        /// startIndex comes back as the start of the field content, just after the start delimiter,
        /// and the next call searches for the next start delimiter from there; with no start
        /// delimiter it resets to 0 and the result is an empty string. Example "[a][b]" with "["
        /// and "]": calls return "a" (startIndex 1), "b" (startIndex 4), then "".
        /// </summary>
        public static string GetNextDelimitedField(this StringBuilder stb, string startDelimiter, string endDelimiter, ref int startIndex) {
            XArgumentChecker.ThrowIfNullOrEmpty(startDelimiter, "startDelimiter");
            XArgumentChecker.ThrowIfNullOrEmpty(endDelimiter, "endDelimiter");
            var characterCount = 0;
            stb._GetFieldParameters(startDelimiter, endDelimiter, ref startIndex, ref characterCount);
            return stb.Substring(startIndex, characterCount);
        }

        /// <summary>
        /// Same lookup as the string version; a missing field hands an empty string to
        /// Convert.ChangeType.
        /// </summary>
        public static T GetNextDelimitedField<T>(this StringBuilder stb, string startDelimiter, string endDelimiter, ref int startIndex) where T : struct {
            XArgumentChecker.ThrowIfNullOrEmpty(startDelimiter, "startDelimiter");
            XArgumentChecker.ThrowIfNullOrEmpty(endDelimiter, "endDelimiter");
            var characterCount = 0;
            stb._GetFieldParameters(startDelimiter, endDelimiter, ref startIndex, ref characterCount);
            return (T)Convert.ChangeType(stb.Substring(startIndex, characterCount), typeof(T));
        }

        /// <summary>
        /// An empty result is the signal that no start delimiter remains, so the loop stops there;
        /// an empty field such as "[]" ends the list at the same point. "[a][b]" yields "a" and
        /// "b".
        /// </summary>
        public static IEnumerable<string> GetDelimitedFields(this StringBuilder stb, string startDelimiter, string endDelimiter) {
            var list = new List<string>();
            var startIndex = 0;
            while (startIndex < stb.Length) {
                var field = stb.GetNextDelimitedField(startDelimiter, endDelimiter, ref startIndex);
                if (field != null) {
                    if (string.IsNullOrEmpty(field) == true)
                        break;
                    list.Add(field);
                }
            }
            return list.AsEnumerable();
        }

        /// <summary>
        /// Conversion is lazy and uses Convert.ChangeType, so failures appear while the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<T> GetDelimitedFields<T>(this StringBuilder stb, string startDelimiter, string endDelimiter) {
            var strfields = stb.GetDelimitedFields(startDelimiter, endDelimiter);
            return strfields.Select(f => (T) Convert.ChangeType(f, typeof(T)));
        }





        /// <summary>
        /// Counting without countSingleEmptyField gives an empty builder no fields, so this
        /// overload returns false for it.
        /// </summary>
        private static bool _GetFieldParameters(this StringBuilder stb, string delimiter, int fieldNumber, out int startIndex, out int characterCount) {
            var fieldCount = stb.GetFieldCount(delimiter);
            return stb._GetFieldParameters(delimiter, fieldNumber, fieldCount, out startIndex, out characterCount);
        }

        /// <summary>
        /// fieldCount must match this builder and delimiter, since a field number at or past it
        /// returns false with both outputs set to -1.
        /// </summary>
        private static bool _GetFieldParameters(this StringBuilder stb, string delimiter, int fieldNumber, int fieldCount, out int startIndex, out int characterCount) {
            XArgumentChecker.ThrowIfLessThanZero(fieldNumber, "fieldNumber");
            XArgumentChecker.ThrowIfNullOrEmpty(delimiter, "delimiter");
            var length = delimiter.Length;
            if (fieldNumber >= fieldCount) {
                startIndex = -1;
                characterCount = -1;
                return false;
            }
            // One field spans the whole builder, which also gives an empty builder, when counted
            // as one field, a zero-length span at 0.
            if (fieldCount == 1) {
                startIndex = 0;
                characterCount = stb.Length;
            } else {
                var end = -1;
                var start = -1;
                if (fieldNumber == 0) {
                    // Setting start to -length pretends a delimiter ends just before index 0, so
                    // the shared formula below gives startIndex 0: for "ab,cd,ef" field 0 has end
                    // 2 and count 2.
                    start = -length;
                    end = stb.IndexOf(delimiter, 0);
                    if (end == -1)
                        end = stb.Length;
                } else {
                    // Walks fieldNumber delimiters to the one before the field; the last field has
                    // no following delimiter, so end falls back to Length. Example "ab,cd,ef"
                    // field 1: start 2, end 5, startIndex 3, count 2, giving "cd".
                    start = stb.IndexOf(delimiter, 0);
                    for (var i = 1; i < fieldNumber; i++)
                        start = stb.IndexOf(delimiter, start + length);
                    end = stb.IndexOf(delimiter, start + length);
                    if (end == -1)
                        end = stb.Length;
                }
                startIndex = start + length;
                characterCount = end - (start + length);
            }
            return true;
        }

        /// <summary>
        /// Finds text between a start and an end delimiter from startIndex and writes the content
        /// start and length back through the refs. Every shown caller rejects null or empty
        /// delimiters first, so those callers reach only the branch using both delimiters.
        /// </summary>
        private static void _GetFieldParameters(this StringBuilder stb, string leftDelimiter, string rightDelimiter, ref int startIndex, ref int characterCount) {
            XArgumentChecker.ThrowIfLessThanZero(startIndex, "startIndex");
            // A startIndex equal to Length is accepted; the delimiter search then finds nothing
            // and both outputs become 0.
            if (startIndex > stb.Length)
                throw new ArgumentException("Parameter cannot be greater than internal string length.", "startIndex");
            if ((leftDelimiter == null) || (leftDelimiter == string.Empty)) {
                if ((rightDelimiter == null) || (leftDelimiter == string.Empty)) {
                    characterCount = stb.Length - startIndex;
                    return;
                }
            }
            var leftDelimiterLength = 0;
            var end = -1;
            var start = -1;
            if ((leftDelimiter == null) || (leftDelimiter == string.Empty)) {
                start = startIndex;
                end = stb.IndexOf(rightDelimiter, start + leftDelimiterLength);
                if (end == -1)
                    end = stb.Length;
            } else if ((rightDelimiter == null) || (leftDelimiter == string.Empty)) {
                leftDelimiterLength = leftDelimiter.Length;
                start = stb.IndexOf(leftDelimiter, startIndex);
                if (start == -1) {
                    startIndex = 0;
                    characterCount = 0;
                    return;
                }
                end = stb.Length;
            } else {
                leftDelimiterLength = leftDelimiter.Length;
                start = stb.IndexOf(leftDelimiter, startIndex);
                if (start == -1) {
                    startIndex = 0;
                    characterCount = 0;
                    return;
                }
                // The end search begins after the start delimiter so identical delimiters do not
                // match the same characters: the text "ab" wrapped in double quotes with a double
                // quote as both delimiters gives start 0, end 3 and content "ab". A missing end
                // delimiter extends the field to the end of the text.
                end = stb.IndexOf(rightDelimiter, start + leftDelimiterLength);
                if (end == -1)
                    end = stb.Length;
            }
            startIndex = start + leftDelimiterLength;
            characterCount = end - (start + leftDelimiterLength);
        }
    }
}
