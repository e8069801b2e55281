/*
 * Renders the customer-token page: a form with two 400px-wide text inputs named Old and New, the
 * keys Post reads back, and an OK submit button.
 */
namespace ManagerServer.HttpHandlers.Billing {
	sealed partial class ChangeCustomerTokenForm: HtmlResource {
		public override void Get() {
			using (new Template(this, @"Customer Token")) {
				using (Form()) {
					using (Label()) Write(@"Old");
					Br();
					InputText(null, null, null, @"width: 400px", @"Old");
					Br();
					Br();
					using (Label()) Write(@"New");
					Br();
					InputText(null, null, null, @"width: 400px", @"New");
					Br();
					Br();
					InputSubmit(null, null, null, null, null, @"OK");
				}
			}
		}
	}
}
