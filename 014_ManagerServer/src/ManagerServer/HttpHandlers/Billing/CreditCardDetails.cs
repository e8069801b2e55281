/*
 * Renders a billing form for entering a credit card and billing address, and handles its
 * submission by calling the billing service over ManagerRPC. Get writes the HTML form plus a
 * jQuery script; the script serializes every input and select inside the "form" div and posts them
 * back to this same resource. Post parses the fields into FormData and reads the stored License
 * record under Guid.Empty. If that record has a customer token, Post updates the card; otherwise
 * it creates a subscription and saves a new License holding the returned token. An empty response
 * means success, which the script turns into a redirect; a 400 response carries an HTML error
 * message that the script shows on the page.
 */
using System;
using System.Linq;
using DotLiquid;
using ManagerServer;
using Manager.Utilities;
using Manager.Model;
using HttpFramework;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Billing
{
    using License = Manager.Model.License;

    /// <summary>
    /// Page resource that both renders the card form (Get) and accepts its AJAX submission (Post),
    /// so the script's URL is simply this resource's own URL.
    /// </summary>
    internal sealed class CreditCardDetails : HtmlResource
    {
        /// <summary>
        /// Holds the submitted form values that Post parses from Request.Form. Each field name
        /// matches an input or select name written by Get, so a renamed input must be renamed here
        /// too or its value will not arrive.
        /// </summary>
        public sealed class FormData
        {
            public string CardNumber;
            public string CardExpiryMonth;
            public string CardExpiryYear;
            public string CardCVC;
            public string CardName;

            public string CardAddressLine1;
            public string CardAddressLine2;
            public string CardAddressCity;
            public string CardAddressState;
            public string CardAddressPostcode;
            public string CardAddressCountry;

            /// <summary>
            /// Rendered under the label "Email Address" but sent to the RPC requests as Email.
            /// </summary>
            public string EmailAddress;
        }

        public override void Get()
        {
            // Everything below, including the early return for restricted users, is written inside
            // the page template, so it is wrapped in the same layout.
            using (new Template(this, "Billing Information"))
            {
                var user = this.GetCurrentUser();

                // Restricted users see only a notice and get no form or script. When no user is
                // found (null), the check is skipped and the full form is shown.
                if (user != null && user.Type == UserType.Restricted)
                {
                    using (Div(null, null, "text-align: center; padding: 50px 0px; font-size: 18px; font-weight: bold; color: #ccc; text-shadow: 1px 1px 0px #fff", null, null))
                    {
                        Write("This section is available to administrators only.");
                    }
                    return;
                }

                using (Style())
                {
                    Write(".form-horizontal .control-label { width: 180px; }");
                    Write(".form-horizontal .controls { margin-left: 200px; }");
                    Write("div.thumbnail { padding: 20px 40px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc }");
                }

                // The div with id "form" is the scope the submit script searches for inputs and
                // selects. Any field meant to be posted must be rendered inside it.
                using (Div(null, null, "margin: 0 auto; width: 700px", null, null))
                using (Div(null, "thumbnail", null, null, null))
                using (Div("form", "form-horizontal", null, null, null))
                using (Table(null, null, "border-spacing: 10px; border-collapse: separate; width: 100%", null, null))
                {
                    // A header row spanning both table columns, so the title and rule sit above
                    // the label and field columns.
                    using (Tr(null, null, null, null, new string[0]))
                    using (Td(null, null, null, null, 2, null))
                    {
                        using (H4(null, null, null, null))
                        {
                            Write("Credit Card Details");
                        }
                        Hr();
                    }

                    // The empty first cell keeps the card logos aligned with the input column
                    // rather than the label column.
                    using (Tr(null, null, null, null, new string[0]))
                    {
                        using (Td(null, null, null, null, null, null))
                        {
                        }
                        using (Td(null, null, null, null, null, null))
                        {
                            Img("resources/creditcards/visa.png", null, null, null, null, null, null, null);
                            Img("resources/creditcards/mastercard.png", null, null, null, null, null, null, null);
                            Img("resources/creditcards/americanexpress.png", null, null, null, null, null, null, null);
                        }
                    }

                    // Each field row below follows one pattern: a right-aligned label cell, then a
                    // cell holding a control whose name is the key posted to Post.
                    using (Tr(null, null, null, null, new string[0]))
                    {
                        using (Td(null, null, "text-align: right", null, null, null))
                        using (Label(null, "control-label", null, null, null, null))
                        {
                            Write("Card Number");
                        }
                        using (Td(null, null, null, null, null, null))
                        {
                            // The fourth-from-last argument fills in the field's visible example
                            // value; it is the only input given one.
                            InputText(null, "form-control", null, "width: 300px", "CardNumber", null, false, "4242 4242 4242 4242", null, null, false, null);
                        }
                    }

                    using (Tr(null, null, null, null, new string[0]))
                    {
                        using (Td(null, null, "text-align: right", null, null, null))
                        using (Label(null, "control-label", null, null, null, null))
                        {
                            Write("Cardholder's Name");
                        }
                        using (Td(null, null, null, null, null, null))
                        {
                            InputText(null, "form-control", null, "width: 300px", "CardName", null, false, null, null, null, false, null);
                        }
                    }

                    using (Tr(null, null, null, null, new string[0]))
                    {
                        using (Td(null, null, "text-align: right", null, null, null))
                        using (Label(null, "control-label", null, null, null, null))
                        {
                            Write("Expiration Date");
                        }
                        using (Td(null, null, null, null, null, null))
                        {
                            // Month options have values "01" to "12" from ToString("00"). For
                            // example, month 3 becomes "03", so every value posted from this list
                            // is two digits.
                            using (Select(null, "form-control", "width: 80px; display: inline", null, null, "CardExpiryMonth", false, null))
                            {
                                // A leading empty option means nothing is selected by default, so
                                // an untouched list posts an empty value.
                                Option(null, null, null, null, null, null, null, null, null);
                                for (int month = 1; month <= 12; month++)
                                {
                                    Option(null, null, null, null, null, month.ToString("00"), null, null, null);
                                }
                            }

                            Write("&nbsp;/&nbsp;");

                            using (Select(null, "form-control", "width: 80px; display: inline", null, null, "CardExpiryYear", false, null))
                            {
                                Option(null, null, null, null, null, null, null, null, null);
                                // The year list offers ten years, from the current UTC year
                                // through that year plus nine. DateTime.UtcNow is read on each
                                // loop check, so the bounds come from the clock at render time.
                                for (int year = DateTime.UtcNow.Year; year < DateTime.UtcNow.Year + 10; year++)
                                {
                                    Option(null, null, null, null, null, year.ToString(), null, null, null);
                                }
                            }
                        }
                    }

                    using (Tr(null, null, null, null, new string[0]))
                    {
                        using (Td(null, null, "text-align: right", null, null, null))
                        using (Label(null, "control-label", null, null, null, null))
                        {
                            Write("Card Security Code (CVV)");
                        }
                        using (Td(null, null, null, null, null, null))
                        {
                            // The CVC box is narrower and inline so the small hint image can sit
                            // beside it on the same line.
                            InputText(null, "form-control", null, "width: 100px; display: inline", "CardCVC", null, false, null, null, null, false, null);
                            Write("&nbsp;");
                            Img("resources/creditcards/cc_cvv_small.gif", null, null, null, null, null, null, null);
                        }
                    }

                    using (Tr(null, null, null, null, new string[0]))
                    using (Td(null, null, null, null, 2, null))
                    {
                        Hr();
                    }

                    using (Tr(null, null, null, null, new string[0]))
                    {
                        using (Td(null, null, "text-align: right", null, null, null))
                        using (Label(null, "control-label", null, null, null, null))
                        {
                            Write("Address Line 1");
                        }
                        using (Td(null, null, null, null, null, null))
                        {
                            InputText(null, "form-control", null, "width: 300px", "CardAddressLine1", null, false, null, null, null, false, null);
                        }
                    }

                    using (Tr(null, null, null, null, new string[0]))
                    {
                        using (Td(null, null, "text-align: right", null, null, null))
                        using (Label(null, "control-label", null, null, null, null))
                        {
                            Write("Address Line 2");
                        }
                        using (Td(null, null, null, null, null, null))
                        {
                            InputText(null, "form-control", null, "width: 300px", "CardAddressLine2", null, false, null, null, null, false, null);
                        }
                    }

                    using (Tr(null, null, null, null, new string[0]))
                    {
                        using (Td(null, null, "text-align: right", null, null, null))
                        using (Label(null, "control-label", null, null, null, null))
                        {
                            Write("City");
                        }
                        using (Td(null, null, null, null, null, null))
                        {
                            InputText(null, "form-control", null, "width: 200px", "CardAddressCity", null, false, null, null, null, false, null);
                        }
                    }

                    using (Tr(null, null, null, null, new string[0]))
                    {
                        using (Td(null, null, "text-align: right", null, null, null))
                        using (Label(null, "control-label", null, null, null, null))
                        {
                            Write("State, Province or Region");
                        }
                        using (Td(null, null, null, null, null, null))
                        {
                            InputText(null, "form-control", null, "width: 200px", "CardAddressState", null, false, null, null, null, false, null);
                        }
                    }

                    using (Tr(null, null, null, null, new string[0]))
                    {
                        using (Td(null, null, "text-align: right", null, null, null))
                        using (Label(null, "control-label", null, null, null, null))
                        {
                            Write("ZIP or Postal Code");
                        }
                        using (Td(null, null, null, null, null, null))
                        {
                            InputText(null, "form-control", null, "width: 100px", "CardAddressPostcode", null, false, null, null, null, false, null);
                        }
                    }

                    using (Tr(null, null, null, null, new string[0]))
                    {
                        using (Td(null, null, "text-align: right", null, null, null))
                        using (Label(null, "control-label", null, null, null, null))
                        {
                            Write("Country");
                        }
                        using (Td(null, null, null, null, null, null))
                        {
                            InputText(null, "form-control", null, "width: 200px", "CardAddressCountry", null, false, null, null, null, false, null);
                        }
                    }

                    using (Tr(null, null, null, null, new string[0]))
                    {
                        using (Td(null, null, "text-align: right", null, null, null))
                        using (Label(null, "control-label", null, null, null, null))
                        {
                            Write("Email Address");
                        }
                        using (Td(null, null, null, null, null, null))
                        {
                            InputText(null, "form-control", null, "width: 300px", "EmailAddress", null, false, null, null, null, false, null);
                        }
                    }

                    using (Tr(null, null, null, null, new string[0]))
                    using (Td(null, null, null, null, 2, null))
                    {
                        Hr();
                    }

                    using (Tr(null, null, null, null, new string[0]))
                    {
                        using (Td(null, null, null, null, null, null))
                        {
                        }
                        using (Td(null, null, null, null, null, null))
                        {
                            // The loading indicator starts hidden. The script shows it on submit
                            // and hides it again only on error, because success navigates away
                            // from the page.
                            Img("resources/ajax-loader.gif", "margin-right: 20px; display: none", null, "ajaxIndicator", null, null, null, null);
                            // This button is not a form submit; the script's click handler sends
                            // the data by AJAX and disables the button while the request is in
                            // flight.
                            InputButton("btnSubmit", "btn btn-primary", "font-weight: bold", null, null, "Submit", null, null, null);
                        }
                    }

                    // The error row starts hidden with placeholder text. The script replaces the
                    // span's HTML with the server's response text and then shows the row.
                    using (Tr("errorRow", null, "display: none", null, new string[0]))
                    {
                        using (Td(null, null, null, null, null, null))
                        {
                        }
                        using (Td(null, null, "color: red; font-weight: bold", null, null, null))
                        using (Span("errorMessage", null, null, null, null))
                        {
                            Write("Error");
                        }
                    }
                }

                // Appending the assembly version as a query string changes the script URL whenever
                // the version changes, so browsers do not reuse a cached copy from an older
                // version.
                Script("resources/jquery/jquery-1-8-2-min.js?v=" + typeof(Template).Assembly.GetName().Version.ToString());

                using (Script())
                {
                    // Single quotes in this resource's URL are escaped so they cannot end the
                    // JavaScript string literal. On success the browser goes to the success page;
                    // on error the indicator is hidden, the button re-enabled and the response
                    // text inserted with html(), so markup in Post's error message (such as its
                    // line breaks) is rendered.
                    Write(@"
$(function()
{
    function ajaxSubmit(data)
    {
        $.ajax({
            url: '" + ToUrl().Replace("'", "\\'") + @"',
            type: 'POST',
            data: data,
            // callback handler that will be called on success
            success: function(response, textStatus, jqXHR){
                window.location = '" + new CreditCardDetailsSuccess().ToUrl() + @"';
            },
            // callback handler that will be called on error
            error: function(jqXHR, textStatus, errorThrown){
                $('#ajaxIndicator').hide();
                $('#btnSubmit').removeAttr('disabled');
                $('#errorRow').show();
                $('#errorMessage').html(jqXHR.responseText);
            }
        });
    };

    $('#btnSubmit').click(function(){
        $form = $('#form');
        $inputs = $form.find('input, select');
        $('#ajaxIndicator').show();
        $('#btnSubmit').attr('disabled', 'disabled');
        $('#errorRow').hide();
        ajaxSubmit($inputs.serialize());
    });
});
");
                }
            }
        }

        /// <summary>
        /// Chooses between updating an existing customer's card and creating a new subscription,
        /// depending on whether a customer token is stored. A successful call returns without
        /// writing a body, which the script treats as success. A failure writes an HTML message
        /// with status 400.
        /// </summary>
        public override void Post()
        {
            // Fields absent from the posted form leave the matching FormData member at its
            // default, and that value is passed straight into the RPC request.
            FormData input = HttpFramework.Serialization.Parse<FormData>(Request.Form);

            var client = new ManagerRPC.Client();

            // Finds the License record stored under Guid.Empty whose Key equals
            // Manager.Serialization.License. SingleOrDefault returns null when there is none and
            // throws if more than one matches. The variable is named trial, but the record may be
            // a paid license too.
            var trial = Objects.Get(Guid.Empty).OfType<License>().SingleOrDefault(x => x.Key == Manager.Serialization.License);

            string error = null;

            // A stored customer token means a billing customer already exists, so only the card is
            // updated; with no record or a blank token, a new subscription is made instead.
            if(trial != null && !String.IsNullOrWhiteSpace(trial.CustomerToken))
            {
                var response =
                    client.UpdateCreditCardDetails
                    (
                        new ManagerRPC.UpdateCreditCardDetailsRequest
                        {
                            CardAddressCity = input.CardAddressCity,
                            CardAddressCountry = input.CardAddressCountry,
                            CardAddressLine1 = input.CardAddressLine1,
                            CardAddressLine2 = input.CardAddressLine2,
                            CardAddressPostcode = input.CardAddressPostcode,
                            CardAddressState = input.CardAddressState,
                            CardCVC = input.CardCVC,
                            CardExpiryMonth = input.CardExpiryMonth,
                            CardExpiryYear = input.CardExpiryYear,
                            CardName = input.CardName,
                            CardNumber = input.CardNumber,
                            Email = input.EmailAddress,
                            CustomerToken = trial.CustomerToken
                        }
                    );

                // Only a successful update can change the stored record. On failure nothing is
                // saved and the service's error text falls through to the shared error path.
                if(response.OK)
                {
                    // For a delinquent account, delinquency is suppressed for 24 hours from now
                    // (UTC) after the card update, and the record is written back. A
                    // non-delinquent record is left unsaved.
                    if(trial.IsDelinquent)
                    {
                        trial.SuppressDelinquentUntil = DateTime.UtcNow.AddHours(24);
                        Objects.Put(Guid.Empty, trial);
                    }
                    // Returning here writes no body and sets no error status, which the client's
                    // AJAX success handler takes as acceptance.
                    return;
                }

                error = response.Error;
            }
            else
            {
                // TrialEnd is set only when a record exists and is still a trial, at 30 days after
                // its Timestamp. For example, a trial stamped on the 1st ends on the 31st.
                // Subdomain is the first dot-separated label of the request host, lowercased and
                // trimmed, so "Acme.example.com" gives "acme".
                var response =
                    client.Subscribe
                    (
                        new ManagerRPC.SubscribeRequest
                        {
                            CardAddressCity = input.CardAddressCity,
                            CardAddressCountry = input.CardAddressCountry,
                            CardAddressLine1 = input.CardAddressLine1,
                            CardAddressLine2 = input.CardAddressLine2,
                            CardAddressPostcode = input.CardAddressPostcode,
                            CardAddressState = input.CardAddressState,
                            CardCVC = input.CardCVC,
                            CardExpiryMonth = input.CardExpiryMonth,
                            CardExpiryYear = input.CardExpiryYear,
                            CardName = input.CardName,
                            CardNumber = input.CardNumber,
                            Email = input.EmailAddress,
                            TrialEnd = trial != null && trial.IsTrial ? (DateTime?)trial.Timestamp.AddDays(30) : null,
                            Subdomain = Request.Url.Host.Split('.').First().ToLowerInvariant().Trim()
                        }
                    );

                if(response.OK)
                {
                    // Replaces the stored license under Guid.Empty with a non-trial record that
                    // keeps the new customer token. The next submission will therefore take the
                    // update branch instead of subscribing again.
                    Objects.Put(Guid.Empty, new License
                    {
                        IsTrial = false,
                        Timestamp = DateTime.UtcNow,
                        Key = Manager.Serialization.License,
                        CustomerToken = response.CustomerToken
                    });
                    return;
                }

                error = response.Error;
            }

            // Falls back to a generic message when the service gave no error text (null, empty or
            // whitespace).
            if(String.IsNullOrWhiteSpace(error))
            {
                error = "Your credit card details could not be accepted.";
            }

            // The support note is joined with HTML line breaks because the client inserts this
            // text with html(), not as plain text.
            error += "<br><br>Please contact <u>billing@support.example</u> if you require assistance.";

            // The status is set to 400 so jQuery calls the error handler, which shows this body to
            // the user.
            Response.Write(error);
            Response.StatusCode = 400;
        }
    }
}
