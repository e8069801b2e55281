/*
 * Abstract description of a printer connection. Subclasses give their ConnectionType and convert
 * themselves either to a parameter string or to a ConnectionParameters object.
 */
using BrisaLio.TPS.Cross;

namespace BrisaLio.TPS.Common.Configuration
{
    [System.Serializable]
    public abstract class ConnectionDescriptor
    {
        public abstract ConnectionType ConnectionType { get; }

        public abstract string BuildConnectionParametersString();
        public abstract ConnectionParameters ToConnectionParameters();
    }
}
