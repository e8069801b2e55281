/*
 * A serializable parameter set that adds nothing to XConfigurationParameterSet.
 */
namespace BrisaLio.Core.Configuration {
    using System;

    [Serializable]
    public class XDefaultParametersClass : XConfigurationParameterSet {
    }
}
