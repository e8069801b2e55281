/*
 * Renders a status label for one stored email by asking the RPC service about its tracking beacon.
 * When a view is reported, it records the view time on the email and saves it.
 */
using ManagerRPC;
using ManagerServer.Extensions;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.Emails
{
	sealed class EmailViewCheck : HtmlResource
	{
		public Guid Key;

		public override void Get()
		{
			var email = Objects.Get(FileID.Value).OfType<Manager.Model.Email>().SingleOrDefault(x => x.Key == Key);
			// Without an attachment value there is no beacon key to query, so nothing is rendered.
			if (email == null || string.IsNullOrWhiteSpace(email.Attachment))
				return;

			var client = new Client();
			var response = client.GetEmailTrackingBeacon(new GetEmailTrackingBeaconRequest { Key = email.Attachment });
			if (response.OK)
			{
				// The service's ticks are read as UTC. They are converted to local time only for
				// display.
				var viewed = new DateTime(response.Ticks, DateTimeKind.Utc);
				email.Viewed = viewed;
				Objects.Put(FileID.Value, email);

				using (this.Span(className: "label label-success"))
					this.Write("Viewed - " + viewed.ToLocalTime().ToLocalShortDisplayString() + " " + viewed.ToLocalTime().ToShortTimeString());
			}
			else
			{
				// A reply that is neither OK nor NotFound renders nothing.
				if (response.NotFound)
				{
					using (this.Span(className: "label label-warning"))
						this.Write("Not viewed");
				}
			}
		}
	}
}
