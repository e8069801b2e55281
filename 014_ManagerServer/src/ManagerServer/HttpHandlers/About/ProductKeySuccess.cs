/*
 * Renders a static confirmation panel titled "Product Key", telling the user the key was accepted;
 * ProductKey.Post redirects here after storing the license.
 */
using HttpFramework;

namespace ManagerServer.HttpHandlers.About
{
	internal sealed class ProductKeySuccess : HtmlResource
	{
		public ProductKeySuccess()
		{
		}

		public override void Get()
		{
			using (new Template(this, "Product Key"))
			{
				using (this.Div(null, null, "padding: 50px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc; line-height: 200%", null, null))
				{
					using (this.Div(null, "page-header", "margin: 0px; margin-bottom: 20px; padding-bottom: 20px; font-size: 24px; font-weight: bold", null, null))
					{
						this.Write("Success");
					}
					using (this.P(null, null, null, null, null))
					{
						this.Write("Your product key has been accepted. Thank you.");
					}
				}
			}
		}
	}
}
