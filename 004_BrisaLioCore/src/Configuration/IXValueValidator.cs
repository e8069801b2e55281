using System;

namespace BrisaLio.Core.Configuration
{
    /// <summary>
    /// Declares the signature for all validators.  This interface is to reduce code duplication
    /// where multiple similar values are validated.
    /// </summary>
    public interface IXValueValidator
    {
        /// <summary>
        /// Determines if value data type is in the data type set line Boolean, Int32, String, Double...,.
        /// </summary>
        /// <param name="valueDataType">data type of the value</param>
        /// <returns>true if the data type is allowed</returns>
        bool IsDataTypeAllowed(XValueDataType valueDataType);
        
        /// <summary>
        /// Validates the value and returns true or false
        /// </summary>
        /// <param name="value">The value to validate</param>
        /// <param name="valueDataType">data type of the value</param>
        /// <returns>true if the value matches the validation rules</returns>
        bool ValidateValue(Object value, XValueDataType valueDataType);

    }
}
