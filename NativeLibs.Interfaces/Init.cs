using NativeLibs.Interfaces.Handles;

namespace NativeLibs.Interfaces.Init
{
    public interface IHandleInit
    {
    }

    /// <summary>Gives the safe handles the native calls that release them.</summary>
    public class HandleInit : IHandleInit
    {
        public HandleInit(ITxNativeDestroyApi api)
        {
            NativeDestroy.Api = api;
        }
    }

    public interface ICryptoInit
    {
        IElraVo Api { get; }
    }

    /// <summary>Holds the process-wide native API object.</summary>
    public class CryptoInit : ICryptoInit
    {
        public CryptoInit(IElraVo api)
        {
            Api = api;
            NativeApi = api;
        }

        /// <summary>The native API of the process, for code that is not built by the container.</summary>
        public static IElraVo NativeApi { get; private set; }

        public IElraVo Api { get; }
    }
}
