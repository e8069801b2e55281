/*
 * Renders the edit form for the base currency setting as one dropdown. Each entry of
 * Currencies.All becomes an option whose value is the currency Key and whose label is the code and
 * name, for example "USD - US Dollar". The form is marked update-only.
 */
using HttpFramework.Html;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Master;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.BaseCurrency
{
    [NamespaceEntry]
    sealed class BaseCurrencyForm : Form<Manager.Model.BaseCurrency>
    {
        protected override bool IsUpdateOnly => true;
        protected override string Text => Strings.BaseCurrency;

        protected override void InnerGet()
        {
            using (Div(null, "form-group"))
            {
                using (Label())
                    this.Write(Strings.BaseCurrency);

                using (Div(null, "controls"))
                using (var select = Select(null, null, "width: 300px", "select2data: Currency", null, null, false, new[] { new System.Tuple<string, string>("placeholder", Strings.Empty) }))
                {
                    // An empty leading option comes before the currency list, so the select starts
                    // with no currency chosen and the empty-string placeholder applies.
                    Option();

                    foreach (var c in Currencies.All)
                        Option(null, null, null, c.Key.ToString(), null, c.Code + " - " + c.Name);
                }
            }
        }
    }
}
