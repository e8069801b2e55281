/*
 * Extension edit form that processes requests only for administrators; for anyone else it does
 * nothing.
 */
namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.Extensions
{
	sealed class ExtensionForm : NakedVueForm<Extension>
	{
		public override Task ProcessRequest()
		{
			if(!IsAdministrator())
			{
				// The task completes without calling the base handler, so nothing is shown or
				// saved for a non-administrator.
				return Task.CompletedTask;
			}

			return base.ProcessRequest();
		}
	}
}
