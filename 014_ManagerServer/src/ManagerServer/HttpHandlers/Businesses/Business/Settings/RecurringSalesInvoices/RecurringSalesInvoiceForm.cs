/*
 * Renders the create and edit form for a recurring sales invoice and fills in a new record before
 * display. PreGet prepares the model. For a new record (no Key) it sets the default sales invoice
 * custom fields, today as the next issue date, the stored tax-inclusive and notes defaults, and
 * one empty line. When SalesInvoice names an invoice in the file, that invoice's content then
 * replaces those defaults. InnerGet writes the fields, each bound to a model property by a binding
 * expression, and some controls show only while a related checkbox or option is set.
 */
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using Manager.Query;
using HttpFramework.Html;
using ManagerServer.Extensions;
using ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices;
using ManagerServer.HttpHandlers.Businesses.Business.Settings.CustomFields;
using ManagerServer.Helpers.Forms;
using System;
using System.Linq;
using SalesInvoiceContactAutocomplete = ManagerServer.HttpHandlers.Special.CustomerAutocomplete;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.RecurringSalesInvoices
{
    sealed class RecurringSalesInvoiceForm : Form<RecurringSalesInvoice>
    {
        /// <summary>
        /// Key of a sales invoice to copy from when creating; it is ignored when Key is set or when
        /// no invoice in the file has this key.
        /// </summary>
        public Guid? SalesInvoice;

        protected override string Text => Strings.RecurringSalesInvoice;

        protected override void PreGet(RecurringSalesInvoice o)
        {
            // No Key means a new record; an existing one only gets its Lines checked.
            if (!Key.HasValue)
            {
                // Custom fields default to those defined for sales invoices, so a new recurring
                // invoice starts with the same set.
                o.CustomFields = Manager.Query.CustomFields.GetDefaultCustomFields(Objects, FileID.Value, typeof(SalesInvoice));

                o.NextInvoice = Manager.DateTimeWithTimeZone.Today;

                // The setting is found by its fixed key. If none is stored, a fresh instance
                // supplies Value. SingleOrDefault throws if two objects of this type share the
                // key.
                var amountsTaxInclusiveDefault = Objects.Get(FileID.Value).OfType<SalesInvoiceAmountsTaxInclusiveDefault>().SingleOrDefault(x => x.Key == Manager.Serialization.SalesInvoiceAmountsTaxInclusiveDefault) ?? new SalesInvoiceAmountsTaxInclusiveDefault();
                o.AmountsIncludeTax = amountsTaxInclusiveDefault.Value;

                // Same lookup as above, for the default notes text.
                var notesDefault = Objects.Get(FileID.Value).OfType<SalesInvoiceDefaultNotes>().SingleOrDefault(x => x.Key == Manager.Serialization.SalesInvoiceDefaultNotes) ?? new SalesInvoiceDefaultNotes();
                o.Notes = notesDefault.Value;

                // An array of length one holding a null entry gives the lines editor one starting
                // row.
                o.Lines = new TransactionLine[1];

                // Copying runs after the defaults, so a found invoice overrides tax inclusion,
                // notes and custom fields. An unknown key leaves the defaults in place.
                if (this.SalesInvoice.HasValue)
                {
                    var salesInvoice = Objects.Get(FileID.Value).OfType<SalesInvoice>().SingleOrDefault(x => x.Key == SalesInvoice.Value);
                    if (salesInvoice != null)
                    {
                        o.AmountsIncludeTax = salesInvoice.AmountsIncludeTax;
                        o.BillingAddress = salesInvoice.BillingAddress;
                        o.To = salesInvoice.To;
                        // Lines are passed through Clone(), while the other values, CustomFields
                        // included, are assigned as they are.
                        o.Lines = salesInvoice.Lines.Select(x => x.Clone()).ToArray();
                        o.InvoiceSummary = salesInvoice.InvoiceSummary;
                        o.Notes = salesInvoice.Notes;
                        o.RoundingMethod = salesInvoice.RoundingMethod;
                        o.CustomFields = salesInvoice.CustomFields;
                    }
                }
            }
            else if (o.Lines == null || o.Lines.Length == 0)
                o.Lines = new TransactionLine[1];
        }

        protected override void InnerGet()
        {
            // Tabs are written first, above every field.
            this.GetTabs();

            using (Div(null, "form-group"))
            {
                using (Label(null))
                    this.Write(Strings.NextIssueDate);

                using (Div(null, "controls"))
                    InputDate("NextInvoice");
            }

            using (Div(null, "form-group", "margin-right: 10px"))
            {
                using (Label(null))
                    this.Write(Strings.Interval);

                using (Div(null, "controls"))
                using (Table(null, null, null, null, null))
                using (Tr())
                {
                    using (Td(null, null, "padding: 0px"))
                    using (Div(null, "input-group"))
                    {
                        using (Span(null, "input-group-addon", "font-size: 12px"))
                            this.Write(Strings.Every);
                        // PeriodNumber and PeriodType together give the interval; for example, 2
                        // with Week reads as every 2 weeks.
                        InputText(null, "form-control input-sm", null, "width: 40px; text-align: center", null, null, false, "1", "value: PeriodNumber");
                    }

                    using (Td(null, null, "padding: 0px; padding-left: 2px"))
                    using (Select(null, null, null, "value: PeriodType, select2"))
                    {
                        Option(null, null, null, Period.Month.ToString(), null, Strings.Months);
                        Option(null, null, null, Period.Week.ToString(), null, Strings.Weeks);
                    }
                }
            }

            using (Div(null, "form-group"))
            {
                using (Label(null))
                    this.Write(Strings.Due_date);

                using (Table(null, null, null, null, null))
                using (Tr())
                {
                    using (Td())
                    using (Div(null, "input-group", "margin-bottom: 0px"))
                    {
                        // DueDateDays counts days after the issue date; for example, 14 makes each
                        // invoice due two weeks after it is issued.
                        InputText(null, "form-control input-sm", null, "width: 50px; text-align: center", null, null, false, null, "value: DueDateDays");

                        using (Span(null, "input-group-addon input-sm"))
                            this.Write(Strings.DaysAfterIssueDate);
                    }
                }
            }

            using (Div(null, "form-group"))
            {
                using (Label(null))
                    this.Write(Strings.LatePaymentFees);

                using (Div(null, "controls"))
                using (Table(null, null, null, null, null))
                using (Tr())
                {
                    using (Td())
                    {
                        using (var select = Select(null, null, "width: 130px", "value: LatePaymentFees, select2"))
                        {
                            Option(null, null, null, Manager.Model.Enums.LatePaymentFees.DoNotCharge.ToString(), null, Strings.DoNotCharge);
                            Option(null, null, null, Manager.Model.Enums.LatePaymentFees.ChargeMonthly.ToString(), null, Strings.ChargeMonthly);
                        }
                    }

                    // The percentage box is visible only while the bound LatePaymentFees value
                    // equals the ChargeMonthly name. That is the same string the option above gets
                    // from ToString().
                    using (Td())
                    using (Div(null, "input-group", "margin-bottom: 0px; width: 60px", "visible: LatePaymentFees() == '" + Manager.Model.Enums.LatePaymentFees.ChargeMonthly + "'"))
                    {
                        InputText(null, "form-control input-sm", null, "width: 60px; text-align: center", null, null, false, null, "value: LatePaymentFeesPercentage");

                        using (Span(null, "input-group-addon input-sm"))
                            this.Write("%");
                    }
                }
            }

            using (Div(null, "form-group"))
            {
                using (Label(null))
                    this.Write(Strings.Customer);

                // The customer picker gets its choices from the customer autocomplete handler for
                // this file. Its value binds to To, and the lines editor below reads the currency
                // from it.
                using (Div(null, "controls"))
                    this.Select2WithAutocomplete("To", url: new SalesInvoiceContactAutocomplete { FileID = FileID }.ToUrl(), style: "width: 300px");
            }

            using (Div(null, "form-group"))
            {
                using (Label(null))
                    this.Write(Strings.Billing_address);

                Textarea(null, "form-control input-sm", "width: 300px; height: 100px", null, null, null, null, "value: BillingAddress");
            }

            using (Div(null, "form-group"))
            {
                using (Label(null))
                    this.Write(Strings.Description);

                InputText(null, "form-control input-sm", null, "width: 500px", null, null, false, Strings.Optional, "value: InvoiceSummary");
            }

            // The flags configure the lines editor. "To().currency" passes the binding expression
            // for the chosen customer's currency, and the last argument selects the sales invoice
            // line custom fields.
            this.DisplayLines("Lines", FileID, false, true, true, false, false, false, false, false, true, false, true, false, true, true, false, false, true, true, false, false, false, false, true, "To().currency", false, false, false, true, CustomFields.CustomFields.SalesInvoiceLine);

            using (Div(null, "checkbox"))
            {
                using (Label(null))
                {
                    InputCheckbox(null, null, null, null, null, null, null, "checked: Discount");
                    this.Write(Strings.Discount);
                }

                // The discount type choice stays hidden until the Discount checkbox is ticked.
                using (Div(null, "form-group", null, "visible: Discount"))
                    using (var select = Select(null, null, "width: 200px", "value: DiscountType, select2"))
                {
                    Option(null, null, null, DiscountType.Percentage.ToString(), null, Strings.Percentage);
                    Option(null, null, null, DiscountType.ExactAmount.ToString(), null, Strings.ExactAmount);
                }
            }

            // The tax-inclusive checkbox appears only when the file has tax codes.
            if (Manager.Query.TaxCodes.HasTaxCodes(Objects, FileID.Value))
            {
                using (Div(null, "form-group"))
                using (Label(null, "checkbox", "margin-bottom: 0px; min-height: none"))
                {
                    InputCheckbox(null, null, "margin-top: 2px", null, null, null, null, "checked: AmountsIncludeTax");
                    this.Write(Strings.AmountsAreTaxInclusive);

                    using (Span(null, null, "font-size: 11px; font-weight: normal; margin-left: 5px"))
                    {
                        this.Write("(");
                        // The Set default link opens the form for the same stored setting that
                        // PreGet reads for new records.
                        using (A(new SalesInvoiceAmountsTaxInclusiveDefaultForm { FileID = FileID, Key = Manager.Serialization.SalesInvoiceAmountsTaxInclusiveDefault, Referrer = ToReferrer() }.ToUrl()))
                            this.Write(Strings.SetDefault);

                        this.Write(")");
                    }
                }
            }

            using (Div(null, "form-group"))
            {
                using(Div(null, "checkbox"))
                using (Label())
                {
                    InputCheckbox(null, null, "margin-top: 3px", null, null, null, null, "checked: Rounding");
                    this.Write(Strings.RoundOffTheTotal);
                }

                // The rounding method list shows only while Rounding is checked. None,
                // RoundToNearest and RoundDown are sent as their enum names.
                using (Div(null, "controls", null, "visible: Rounding"))
                using (var select = Select(null, null, "width: 200px", "value: RoundingMethod, select2"))
                {
                    Option(null, null, null, RoundingMethod.None.ToString(), null, Strings.None);
                    Option(null, null, null, RoundingMethod.RoundToNearest.ToString(), null, Strings.RoundToNearest);
                    Option(null, null, null, RoundingMethod.RoundDown.ToString(), null, Strings.RoundDown);
                }
            }

            using (Div(null, "form-group"))
            {
                using (Label())
                {
                    this.Write(Strings.Notes);
                    using (Span(null, null, "font-size: 11px; font-weight: normal; margin-left: 5px"))
                    {
                        this.Write("(");
                        // This link edits the notes default that PreGet copies into new records.
                        using (A(new SalesInvoiceDefaultNotesForm { FileID = FileID, Key = Manager.Serialization.SalesInvoiceDefaultNotes, Referrer = ToReferrer() }.ToUrl()))
                            this.Write(Strings.SetDefault);
                        this.Write(")");
                    }
                }

                // The notes text area is written with htmlEncode set.
                Textarea(null, "form-control input-sm", "width: 500px; height: 100px", null, null, null, null, "value: Notes", null, htmlEncode: true);
            }
        }
    }
}
