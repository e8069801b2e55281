using System;

namespace ZenbeTra.Core.Utils
{
    public partial struct DataSize
    {
        #region Comparison Operators

        /// <summary>
        /// The equal operator.
        /// </summary>
        /// <param name="left">The left hand side to compare.</param>
        /// <param name="right">The right hand side to compare.</param>
        /// <returns>True if they are equal, otherwise False.</returns>
        public static bool operator ==(DataSize left, DataSize right)
        {
            // Comparisons use the raw byte count, consistent with Equals and CompareTo.
            return left.bytes == right.bytes;
        }

        /// <summary>
        /// The not-equal operator.
        /// </summary>
        /// <param name="left">The left hand side to compare.</param>
        /// <param name="right">The right hand side to compare.</param>
        /// <returns>True if they are not equal, otherwise False.</returns>
        public static bool operator !=(DataSize left, DataSize right)
        {
            return left.bytes != right.bytes;
        }

        /// <summary>
        /// The greater-than operator.
        /// </summary>
        /// <param name="left">The left hand side to compare.</param>
        /// <param name="right">The right hand side to compare.</param>
        /// <returns>True if <paramref name="left"/> is greater than <paramref name="right"/>, otherwise False.</returns>
        public static bool operator >(DataSize left, DataSize right)
        {
            return left.bytes > right.bytes;
        }

        /// <summary>
        /// The less-than operator.
        /// </summary>
        /// <param name="left">The left hand side to compare.</param>
        /// <param name="right">The right hand side to compare.</param>
        /// <returns>True if <paramref name="left"/> is less than <paramref name="right"/>, otherwise False.</returns>
        public static bool operator <(DataSize left, DataSize right)
        {
            return left.bytes < right.bytes;
        }

        /// <summary>
        /// The greater-than-or-equal operator.
        /// </summary>
        /// <param name="left">The left hand side to compare.</param>
        /// <param name="right">The right hand side to compare.</param>
        /// <returns>True if <paramref name="left"/> is greater than or equal to <paramref name="right"/>, otherwise False.</returns>
        public static bool operator >=(DataSize left, DataSize right)
        {
            return left.bytes >= right.bytes;
        }

        /// <summary>
        /// The less-than-or-equal operator.
        /// </summary>
        /// <param name="left">The left hand side to compare.</param>
        /// <param name="right">The right hand side to compare.</param>
        /// <returns>True if <paramref name="left"/> is less than or equal to <paramref name="right"/>, otherwise False.</returns>
        public static bool operator <=(DataSize left, DataSize right)
        {
            return left.bytes <= right.bytes;
        }

        #endregion Comparison Operators

        #region Mathematic Operators

        /// <summary>
        /// The Plus Operator.
        /// </summary>
        /// <param name="operand">The operand.</param>
        /// <returns>+ operand.bytes</returns>
        public static DataSize operator +(DataSize operand)
        {
            return operand;
        }

        /// <summary>
        /// The Negative Operator.
        /// </summary>
        /// <param name="operand">The operand.</param>
        /// <returns>- operand.bytes</returns>
        public static DataSize operator -(DataSize operand)
        {
            // Negating long.MinValue gives long.MinValue again in an unchecked build.
            return new DataSize(-operand.bytes);
        }

        /// <summary>
        /// The Increment Operator.
        /// </summary>
        /// <param name="operand">The operand.</param>
        /// <returns>operand.bytes + 1</returns>
        public static DataSize operator ++(DataSize operand)
        {
            // Returns a new value one byte larger; C# assigns it back to the variable for both x++
            // and ++x.
            return new DataSize(operand.bytes + 1);
        }

        /// <summary>
        /// The Decrement Operator.
        /// </summary>
        /// <param name="operand">The operand.</param>
        /// <returns>operand.bytes - 1</returns>
        public static DataSize operator --(DataSize operand)
        {
            return new DataSize(operand.bytes - 1);
        }

        /// <summary>
        /// The Addition Operator.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>left.bytes + right.bytes</returns>
        public static DataSize operator +(DataSize left, DataSize right)
        {
            // Arithmetic is plain long arithmetic on byte counts; a sum past long.MaxValue wraps
            // in an unchecked build rather than throwing.
            return new DataSize(left.bytes + right.bytes);
        }

        /// <summary>
        /// The Subtraction Operator.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>left.bytes - right.bytes</returns>
        public static DataSize operator -(DataSize left, DataSize right)
        {
            return new DataSize(left.bytes - right.bytes);
        }

        /// <summary>
        /// The Multiplcation Operator.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>left.bytes * right.bytes</returns>
        public static DataSize operator *(DataSize left, DataSize right)
        {
            // Byte counts are multiplied by byte counts, so units compound: 2 KB * 2 KB is 2048 *
            // 2048 = 4194304 bytes, which is 4 MB rather than 4 KB.
            return new DataSize(left.bytes * right.bytes);
        }

        /// <summary>
        /// The Division Operator.
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>left.bytes / right.bytes</returns>
        public static DataSize operator /(DataSize left, DataSize right)
        {
            // Integer division truncates toward zero, so 5 B / 2 B gives 2 B; a zero right operand
            // throws DivideByZeroException.
            return new DataSize(left.bytes / right.bytes);
        }

        #endregion Mathematic Operators

        #region Type Conversion Operators

        /// <summary>
        /// Converts a data size to a long (Byte)
        /// </summary>
        /// <param name="operand">The data size to convert.</param>
        public static implicit operator long(DataSize operand)
        {
            // The implicit conversions to long and decimal let a DataSize appear directly in
            // numeric expressions; the conversion back from long is explicit.
            return operand.bytes;
        }

        /// <summary>
        /// Converts a data size to a decimal.
        /// </summary>
        /// <param name="operand">The data size to convert.</param>
        public static implicit operator decimal(DataSize operand)
        {
            return operand.TotalBytes;
        }

        /// <summary>
        /// Converts a long to a data size (Byte)
        /// </summary>
        /// <param name="operand">The long to convert.</param>
        public static explicit operator DataSize(long operand)
        {
            return new DataSize(operand);
        }

        /// <summary>
        /// Converts a DataSize to string
        /// </summary>
        /// <param name="operand">The DataSize to convert</param>
        public static explicit operator string(DataSize operand)
        {
            // Uses the current culture and the automatic unit format.
            return operand.ToString();
        }

        #endregion Type Conversion Operators

    }
}
