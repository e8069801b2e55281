/*
 * Edit form for a payslip contributions summary report. PreGet sets default dates only for a new
 * report, and InnerGet then renders the From and To date inputs and an optional description field.
 */
using ManagerServer.Extensions;
using System;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports.PayslipContributionsSummary
{
  internal sealed class PayslipContributionsSummaryForm : Form<Manager.Model.PayslipContributionsSummary>
  {
    protected override String Text
    {
      get { return Strings.PayslipContributionsSummary; }
    }

    protected override void PreGet(Manager.Model.PayslipContributionsSummary o)
    {
      // Key has no value only when a new report is being created. An edited report keeps its
      // stored dates, while a new one spans from the file's earliest transaction date to today.
      if (!Key.HasValue)
      {
        var date = this.GetMinTransactionDate();

        o.From = date;
        o.To = DateTimeWithTimeZone.Today;
      }
    }

    protected override void InnerGet()
    {
      using (Div(null, "form-group"))
      {
        using (Label(null, null, null, null, null)) { Write(Strings.FromDate); }
        using (Div(null, "controls")) { InputDate("From"); }
      }

      using (Div(null, "form-group"))
      {
        using (Label(null, null, null, null, null)) { Write(Strings.Until); }
        using (Div(null, "controls")) { InputDate("To"); }
      }

      using (Div(null, "form-group"))
      {
        using (Label(null, null, null, null, null)) { Write(Strings.Description); }
        // The final argument binds this input to the report's Description, and Strings.Optional is
        // passed as the field's hint text.
        InputText(null, "form-control input-sm", null, "width: 300px", null, null, false, Strings.Optional, "value: Description");
      }
    }
  }
}
