/*
 * Lets the user pick a customer through an autocomplete input, as the first step of creating a
 * sales invoice. On post, a chosen customer sends the browser to NewSalesInvoiceForm with that
 * customer's key and the same FileID; with no customer it redirects back to this form.
 */
using System;
 using ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices.Generators;
using ManagerServer.Globalization;
using Manager;
using Manager.Model;
using Manager.Model.Enums;
 using ManagerServer.Extensions;
using HttpFramework.Html;
using SalesInvoiceContactAutocomplete = ManagerServer.HttpHandlers.Special.CustomerAutocomplete;

namespace ManagerServer.HttpHandlers.Businesses.Business.SalesInvoices.Generators
{
	using HttpFramework;
	
	sealed class SelectCustomerForSalesInvoiceForm : SimpleForm<SelectCustomerForSalesInvoiceForm.FormData>
	{		
        public sealed class FormData
        {
            public Guid? Customer;
        }

		protected override string Text 
		{
			get 
			{
                return Strings.NewSalesInvoice;
			}
		}
		
		protected override void InnerGet()
		{
            using (Div(null, "form-group", null, null, null))
		    {
			    using (Label())
				{
                    Write(Strings.Customer);
				}
				
				using (Div(null, "controls", null, null, null))
				{
                    // The input is named after FormData.Customer, and its suggestions come from
                    // the customer autocomplete URL for the same file.
                    InputItemAutocomplete("Customer", null, "width: 400px", new SalesInvoiceContactAutocomplete { FileID = this.FileID }.ToUrl(), null);
				}
			}
		}
		
		protected override void Post(FormData form)
		{
            if (form.Customer != null)
            {
                Response.RedirectLocation = new NewSalesInvoiceForm 
		        { 
                    Customer = form.Customer.Value, 
			        FileID = FileID
		        }.ToUrl();
            }
            else 
            {
                // No customer was chosen, so the same selection form is shown again.
                Response.RedirectLocation = ToUrl();
            }
		}
	}
}
