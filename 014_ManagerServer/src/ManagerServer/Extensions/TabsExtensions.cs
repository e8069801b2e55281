using HttpFramework;

namespace ManagerServer.Extensions
{
	/// <summary>
	/// Which tabs a business shows. Only what the built pages call is written: the recurring sales
	/// invoice form calls GetTabs and reads no tab (the model holds no tab settings yet).
	/// </summary>
	internal static class TabsExtensions
	{
		internal sealed class Collection
		{
		}

		internal static Collection GetTabs(this HttpHandler httpHandler) => new Collection();
	}
}
