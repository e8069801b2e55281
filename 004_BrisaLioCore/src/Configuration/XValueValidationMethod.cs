namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// Specifies the value validation rules.
    /// </summary>
    public enum XValueValidationMethod
    {
        /// <summary>
        /// Validates the string against a regular expression pattern.
        /// </summary>
        StringPattern,

        /// <summary>
        /// Validates the lower and upper bounds of the length of a string
        /// </summary>
        StringLengthRange,

        /// <summary>
        /// Validates the length of a string to greater than n
        /// </summary>
        StringLengthGreaterThan,

        /// <summary>
        /// Validates the length of a string to less than n
        /// </summary>
        StringLengthLessThan,

        /// <summary>
        /// Validates the integer to lower and upper bounds
        /// </summary>
        IntegerRange,

        /// <summary>
        /// Validates the integer to greater than n
        /// </summary>
        IntegerGreaterThan,

        /// <summary>
        /// Validates the integer to less than n
        /// </summary>
        IntegerLessThan,

        /// <summary>
        /// Validates the value to be a member of the value list.
        /// </summary>
        MemberOfValueSet,

        /// <summary>
        /// Validates the value to not be a member of the value list.
        /// </summary>
        NotMemberOfValueSet,

        /// <summary>
        /// Validates the value using a specific validator method.
        /// </summary>
        Custom
    }
}
