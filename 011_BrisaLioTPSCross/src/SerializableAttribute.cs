/*
 * Empty attribute. Inside this namespace, [Serializable] binds to it rather than to
 * System.SerializableAttribute.
 */
using System;

namespace BrisaLio.TPS.Cross {
    class SerializableAttribute : Attribute {
        public SerializableAttribute() { }
    }
}
