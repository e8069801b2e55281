/*
 * Restarts the free trial by stamping the current UTC time on the license stored under the empty
 * Guid, then saving it.
 */
using System;
using System.Linq;
using Manager;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Billing
{
	using License = Manager.Model.License;

	internal sealed class ResetFreeTrial : HtmlResource
	{
		public override void Get ()
		{
			// Single throws unless exactly one stored license has the matching key.
			var license = Objects.Get(Guid.Empty).OfType<License>().Single(x =>
				x.Key == Manager.Serialization.License);
			if (license.IsTrial)
				license.Timestamp = DateTime.UtcNow;
			Objects.Put(Guid.Empty, license);
			Write("OK");
		}
	}
}
