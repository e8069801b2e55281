using Microsoft.Extensions.DependencyInjection;
using TxCollector.Desktop.Abstractions.Services;
using TxCollector.Desktop.Services;

namespace TxCollector.Desktop
{
	/// <summary>
	/// Registration of the TxCollector client; needs ITxCollectorDesktopSettings and
	/// Telbenix.SystemData's IDataCollector registered beside it.
	/// </summary>
	public static class Di
	{
		public static IServiceCollection AddTxCollectorDesktop(this IServiceCollection serviceCollection) =>
			serviceCollection
				.AddSingleton<ITxCollectorClient, TxCollectorClient>()
				.AddSingleton<ITxCollector, TxCollectorService>();
	}
}
