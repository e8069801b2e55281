/*
 * Read-only page for one extension. Its title is the extension's name, editing goes through
 * ExtensionForm with BusinessKey as the FileID, and the body shows the name in large bold text.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Extensions
{
	sealed class ExtensionView : NakedView<Extension>
	{
		/// <summary>
		/// The title is null when no Extension matches Key.
		/// </summary>
		internal override string GetTitle() => ApplicationData.Get(FileID).SingleOrDefault<Extension>(Key)?.Name;

		protected override Form GetEditHandler() => new ExtensionForm
		{
			FileID = BusinessKey,
			Key = Key
		}
		;

		protected override void InnerGet3(object o, string name)
		{
			var extension = o as Extension;

			// Returns without writing anything when there is no object.
			if(o == null)
			{
				return;
			}

			using(Div(style: "padding: 30px"))
			{
				using(Div(style: "font-weight: bold; font-size: 24px; padding-bottom: 20px"))
				{
					Write(extension.Name);
				}
			}
		}
	}
}
