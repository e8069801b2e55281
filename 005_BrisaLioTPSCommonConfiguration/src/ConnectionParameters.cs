using System;
using BrisaLio.Core.Configuration;

namespace BrisaLio.TPS.Common.Configuration {
    /// <summary>
    /// Base for saved connection settings; each subclass reports its ConnectionType and builds a
    /// new descriptor. The Serializable attribute is not inherited, so every derived class must
    /// declare it again to be serializable.
    /// </summary>
    [Serializable]
    public abstract class ConnectionParameters : XConfigurationItem {
        /// <summary>Gets type of connection.</summary>
        public abstract ConnectionType ConnectionType { get; }

        /// <summary>
        /// Converts current instance to connection descriptor.
        /// </summary>
        /// <returns>New connection descriptor.</returns>
        public abstract ConnectionDescriptor ToConnectionDescriptor();

        /// <summary>Initializes a configuration item with the given values.</summary>
        /// <param name="name">The name of this configuration item.</param>
        /// <param name="friendlyName">The friendly name of this configuration item.</param>
        /// <param name="description">The description of this configuration item.</param>
        internal ConnectionParameters(string name, string friendlyName, string description)
            : base(name, friendlyName, description) { }

        /// <summary>Initializes an empty configuration item.</summary>
        public ConnectionParameters() { }
    }
}
