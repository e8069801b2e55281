namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// Specifies a set operator.
    /// </summary>
    public enum XValidatorSetOperator
    {
        /// <summary>
        /// Logical Or
        /// </summary>
        Or,

        /// <summary>
        /// Logical And
        /// </summary>
        And
    }
}
