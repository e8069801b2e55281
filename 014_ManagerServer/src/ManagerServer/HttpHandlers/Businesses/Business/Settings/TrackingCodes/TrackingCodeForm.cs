/*
 * Renders the form body for a tracking code: one labelled name field, sized to 300 pixels.
 */
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.TrackingCodes
{
  internal sealed class TrackingCodeForm : Form<TrackingCode>
  {
    protected override string Text { get { return Strings.TrackingCode; } }

    protected override void InnerGet()
    {
      using (Div(null, "form-group"))
      {
        using (Label())
          Write(Strings.Name);
        // The last argument binds the input's value to the model's Name property.
        InputText(null, "form-control input-sm", null, "width: 300px", null, null, false, null, "value: Name");
      }
    }
  }
}
