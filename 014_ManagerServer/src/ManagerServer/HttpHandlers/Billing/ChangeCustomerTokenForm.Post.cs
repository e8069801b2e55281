/*
 * Changes the stored license's CustomerToken only when both form fields are filled and Old matches
 * the current token exactly. Every failed check redisplays the blank form instead of reporting an
 * error.
 */
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Billing {
	sealed partial class ChangeCustomerTokenForm {
		public override void Post() {
			var Old = Request.Form[@"Old"];
			var New = Request.Form[@"New"];
			if (string.IsNullOrWhiteSpace(Old)) { Get(); return; }
			if (string.IsNullOrWhiteSpace(New)) { Get(); return; }
			var License = Objects.Get(Guid.Empty).OfType<Manager.Model.License>().SingleOrDefault(x => x.Key == Manager.Serialization.License);
			if (License == null) { Get(); return; }
			if (License.CustomerToken != Old) { Get(); return; }
			License.CustomerToken = New;
			Objects.Put(Guid.Empty, License);
			Write(@"OK");
		}
	}
}
