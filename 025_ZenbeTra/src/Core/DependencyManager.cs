using Splat;

namespace ZenbeTra.Core
{
    /// <summary>
    /// Finds the services and view models that the host registered in Splat's locator (the one
    /// ReactiveUI uses), e.g. Locator.CurrentMutable.RegisterLazySingleton&lt;IDeviceService&gt;(...).
    /// Gives null for a type nobody registered.
    /// </summary>
    public static class DependencyManager
    {
        public static T GetService<T>() => Locator.Current.GetService<T>();

        public static T GetViewModel<T>() => Locator.Current.GetService<T>();
    }
}
