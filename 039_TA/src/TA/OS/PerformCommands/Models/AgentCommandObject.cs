/*
 * Wraps a command's processing result so callers can read its values by JSON property name, and
 * disposes the wrapped result along with itself. Values are found by reflection on the result's
 * runtime type, matching the name in each property's JsonPropertyName attribute rather than the C#
 * property name.
 */
using System.Linq;
using System.Reflection;
using TA.OS.PerformCommands.Abstractions.Interfaces.Models;
using System.Text.Json.Serialization;

namespace TA.OS.PerformCommands.Models
{
    public class AgentCommandObject : ICommandObject
    {
        private readonly object _processingResult;

        public AgentCommandObject(object processingResult)
        {
            _processingResult = processingResult;
        }
        
        #region Interface Impl.

        /// <summary>
        /// Scans every public property, and the loop does not stop at a match, so if two properties
        /// carry the same JSON name the last one found is used. A property without the attribute
        /// never matches, even when its C# name equals propertyName.
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {
            var type = _processingResult.GetType();

            PropertyInfo? propInfo = null;
            foreach (var prop in type.GetProperties())
            {
                var attr = prop
                    .GetCustomAttributes()
                    .SingleOrDefault(att => att is JsonPropertyNameAttribute);

                if (attr is not null && ((JsonPropertyNameAttribute)attr).Name == propertyName) 
                {
                    propInfo = prop;
                }
            }
            
            if (propInfo == null)
            {
                throw new ArgumentException("Не найдено свойство объекта с Json-именем " + propertyName);
            }
            
            return propInfo.GetValue(_processingResult);
        }
        #endregion

        /// <summary>
        /// Only a result that implements IDisposable is disposed; any other result is left as is.
        /// </summary>
        public void Dispose()
        {
            (_processingResult as IDisposable)?.Dispose();
            
            GC.SuppressFinalize(this);
        }
    }
}
