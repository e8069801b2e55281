/*
 * Starts the crypto library factory once and hands out either real library instances or a
 * fallback. Initialize calls the factory, sets a static flag only if that call returns, and logs
 * load or init failures instead of rethrowing them. Create checks the flag and otherwise returns a
 * shared stub whose members all throw.
 */
using IxdeTro;
using IxdeTro.Interface.Base;

namespace TA.IxdeTro.Wrapper
{
    public static class IxdeTroFactoryWrapper
    {
        /// <summary>
        /// Set only after the factory initializes without throwing; Create and DeInitialize both
        /// branch on it.
        /// </summary>
        private static bool _isInitialized;
        
        private static readonly IIxdeTro Stub = new IxdeTroStub();

        public static void Initialize(ICrossCryptoInit crossCryptoInit = null)
        {
            try
            {
                // If this throws, the next line is skipped, so the flag stays false.
                IxdeTroFactory.Initialize(crossCryptoInit);
                _isInitialized = true;
            }
            catch(System.DllNotFoundException ex)
            {
                // Failures are logged, not rethrown, so startup goes on and later callers get the
                // stub; with a null init object nothing is logged.
                crossCryptoInit?.Logger.LogError(ex, "Failed to load lib IxdeTroFactory");
            }
            catch(System.Exception ex)
            {
                crossCryptoInit?.Logger.LogError(ex, "Failed to initialize IxdeTroFactory");
            }
        }

        public static IIxdeTro Create
        (
            ICrossCryptoSettings crossCryptoSettings,
            Abstractions.ICrossCryptoCallback crossCryptoLogon = null,
            ICryptoLoggerAdapter loggerFactory = null
        )
        {
            if(!_isInitialized)
            {
                return Stub;
            }
            
            // The one callback object is passed both as the token logon handler and as the
            // container-name enquirer.
            return IxdeTroFactory.Create
            (
                crossCryptoSettings: crossCryptoSettings,
                tokenLogon: crossCryptoLogon,
                containerNameEnquirer: crossCryptoLogon,
                loggerFactory
            );
        }

        public static void DeInitialize()
        {
            if(_isInitialized)
            {
                IxdeTroFactory.DeInitialize();
            }
        }
    }
}
