using HttpFramework;
using Manager.Model;
using ManagerServer.Extensions;
using System;
using System.Linq;
using System.Reflection;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>
    /// Shows a form where you can create or edit an object.
    /// </summary>
    abstract class Form<T>
        : VueForm
        where T : Manager.Model.Object, new()
    {

        /// <summary>
        /// The text at the top of the form.
        /// </summary>
        protected abstract string Text
        {
            get;
        }

        internal override string GetTitle() => Text;

        /// <summary>
        /// Get whether this form is for updating only.
        /// </summary>
        protected virtual bool IsUpdateOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Get the date of the transaction.
        /// </summary>
        /// <param name="o">The form object.</param>
        /// <returns>The date, or null if there is no date to check.</returns>
        protected virtual DateTime? GetTransactionDate(T o)
        {
            return null;
        }

        /// <summary>
        /// Overrideable method to modify the object as appropriate before it is displayed.
        /// </summary>
        protected virtual void PreGet(T o)
        {

        }

        /// <summary>
        /// Get the handler that imports data for this form, if there is one.
        /// </summary>
        /// <returns>The handler, or null if there is none.</returns>
        protected virtual HttpFramework.HttpHandler Import()
        {
            return null;
        }

        /// <summary>
        /// Inner method to display the form fields.
        /// </summary>
        protected override void InnerGet()
        {

        }

        /// <summary>
        /// Shows the form: the knockout view model with the object's data (stored under Key, or new), the
        /// form's fields bound to it, and the hidden fields that post its values by name.
        /// </summary>
        public sealed override void Get()
        {
            var o = Key == null ? NewObject<T>() : Objects.Get(FileID.Value).OfType<T>().SingleOrDefault(x => x.Key == Key.Value) ?? new T { Key = Key.Value };
            PreGet(o);
            // Posted in the background as the fields' names and values; then back to the referrer (or the business's start page), with the new key if asked.
            var back = (Referrer == null ? null : HttpFramework.HttpHandler.UrlFromGuid(Referrer.Value)) is string url && url != "" ? url : new Start { FileID = FileID }.ToUrl();
            WriteKnockoutForm(o, Key == null && !IsUpdateOnly ? ManagerServer.Globalization.Strings.Create : ManagerServer.Globalization.Strings.Update,
                "$('#objectForm').submit(function() { $.post(this.action, $(this).serialize(), function(key) { location.href = " + Manager.StringExtensions.EncodeJsString(back) + (AppendKeyToReferrer ? " + '&Key=' + key" : "") + "; }).fail(function(x) { alert(x.responseText); }); return false; });");
        }

        /// <summary>
        /// Overrideable method to modify the object as appropriate before it is posted to the server from the form.
        /// </summary>
        protected virtual void BeforeCreateOrUpdate(T o)
        {

        }

        /// <summary>
        /// Handles POST requests to the resource.
        /// </summary>
        public sealed override void Post()
        {
            var o = HttpFramework.Serialization.Parse<T>(Request.Form);

            // Don't allow anything to be posted that changes a locked record.
            // Only allow creation of new records on or after the lock date.
            if (Key == null)
            {
                // Only the lock date entry with the well-known key counts; SingleOrDefault throws
                // if two such entries exist, and the check is skipped when there is none.
                var lockDate = Objects.Get(FileID.Value).OfType<LockDate>().SingleOrDefault(x => x.Key == Manager.Serialization.LockDate);
                DateTime? transactionDate = GetTransactionDate(o);
                // Any of the three being null lets the post through: no lock date, a lock date
                // with no date, or a form whose type reports no transaction date.
                if (lockDate != null && lockDate.Date != null && transactionDate != null)
                {
                    // The comparison is inclusive, so a transaction dated exactly on the lock date
                    // is refused as well. Edits to existing records (Key set) are never checked
                    // here.
                    if (lockDate.Date.Value >= transactionDate.Value)
                    {
                        Response.StatusCode = (int)System.Net.HttpStatusCode.BadRequest;
                        Response.Write("No transaction dated before lock date (" + lockDate.Date.Value.ToLocalShortDisplayString() + ") can be created.");
                        return;
                    }
                }
            }

            // Ensure key is generated if this is a new object.
            if (Key == null)
            {
                o.Key = Guid.NewGuid();
            }
            // A posted edit that arrives with an empty key would otherwise overwrite or create an
            // object under the empty GUID.
            if (o.Key == Guid.Empty)
            {
                throw new InvalidOperationException();
            }

            // Call the virtual method to allow modifications to the object immediately before these are saved.
            BeforeCreateOrUpdate(o);

            // Overwrite object on server.
            Objects.Put(FileID.Value, o);

            // Return the GUID for the object so the client can redirect itself if needed.
            Write(o.Key.ToString());
        }
    }

    partial class Form
    {
        /// <summary>
        /// Shows a knockout form: the view model with o's data, the page's fields (InnerGet) bound to it, the hidden
        /// fields that post its values by name, and submit; then is the script run once the bindings are applied.
        /// </summary>
        protected void WriteKnockoutForm(object o, string submit, string then = "")
        {
            using (new Template(this, GetTitle()))
            {
                foreach (var script in new[] { "jquery/jquery-1-8-2-min.js", "jquery/jquery-ui-1-9-2-custom-min.js", "knockoutjs/knockout.js", "knockoutjs/knockout-sortable.js", "knockoutjs/knockout-dictionary.js", "select2/select2.js", "datepicker/bootstrap-datepicker.js" })
                    Script("resources/" + script);
                LinkStylesheet("resources/select2/select2.css");
                LinkStylesheet("resources/datepicker/bootstrap-datepicker3.css");
                using (Script())
                {
                    this.WriteKnockoutViewModelWithData(o);
                    // The bindings the fields use: a reference as { id, text } through select2 (the autocompletes answer { more, items: [{ key, text }] }, or select2's own { more, results }), a date as 'y-m-d' through the date picker, an option's value through select2.
                    Write(@"
ko.bindingHandlers.select2data = {
    init: function(element, valueAccessor) {
        var options = { width: $(element).attr('data-width'), allowClear: true, placeholder: $(element).attr('data-placeholder') || ' ' };
        if ($(element).is('input') && $(element).attr('data-autocomplete'))
            options.ajax = { url: $(element).attr('data-autocomplete'), dataType: 'json', data: function (term, page) { return { Term: term, Page: page, FilterBy: $(element).attr('data-autocomplete-filterby') }; }, results: function(data, page) { return data.results ? data : { more: data.more, results: $.map(data.items, function(x) { return $.extend({ id: x.key }, x); }) }; } };
        $(element).select2(options);
        ko.utils.registerEventHandler(element, 'change', function () {
            var data = $(element).select2('data');
            if (data != null) {
                data = jQuery.extend(true, {}, data);
                if ($(element).is('select')) data.currency = $(element).find('option:selected').attr('data-currency');
                delete data.element; delete data.disabled; delete data.locked;
            }
            valueAccessor()(data);
        });
    },
    update: function(element, valueAccessor) {
        var data = ko.utils.unwrapObservable(valueAccessor());
        if ($(element).is('input')) $(element).select2('data', data);
        else $(element).select2('val', data == null ? '' : data.id);
    }
};
ko.bindingHandlers.datePicker = {
    init: function(element, valueAccessor) {
        var value = valueAccessor();
        $(element).datepicker({ todayBtn: 'linked', todayHighlight: true, autoclose: true, format: 'yyyy-mm-dd' });
        var parts = (ko.utils.unwrapObservable(value) || '').split('-');
        if (parts.length == 3) $(element).datepicker('update', new Date(parseInt(parts[0]), parseInt(parts[1]) - 1, parseInt(parts[2])));
        $(element).datepicker().on('changeDate', function(e) { value(e.date.getFullYear() + '-' + (e.date.getMonth() + 1) + '-' + e.date.getDate()); });
        $(element).datepicker().on('clearDate', function(e) { value(null); });
    }
};
ko.bindingHandlers.select2value = {
    init: function(element, valueAccessor) {
        $(element).select2({ width: $(element).attr('data-width') });
        ko.utils.registerEventHandler(element, 'change', function () { valueAccessor()($(element).val()); });
    },
    update: function(element, valueAccessor) {
        $(element).select2('val', ko.utils.unwrapObservable(valueAccessor()));
    }
};");
                }
                using (PostForm(ToUrl(), id: "objectForm"))
                {
                    InnerGet();
                    DisplayHiddenFields(o.GetType(), "");
                    DisplayTempFieldIfApplicable();
                    using (Div(style: "margin-top: 20px"))
                        InputSubmit(@class: "inline-block rounded px-4 py-2 font-bold text-white bg-blue-600", value: submit);
                }
                using (Script())
                    Write("ko.applyBindings(viewModel); " + then);
            }
        }

        /// <summary>
        /// Displays the hidden fields recursively, such as the values within objects or arrays.
        /// </summary>
        /// <param name="t">The type to display.</param>
        /// <param name="prefix">The property name's prefix.</param>
        private void DisplayHiddenFields(Type t, string prefix)
        {
            // Field types not matched below are silently left out of the hidden fields.
            foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public).ToArray())
            {
                if (field.FieldType == typeof(string))
                {
                    InputHidden(null, null, null, null, "attr: { name: '" + prefix + field.Name + "' }, value: " + field.Name);
                }
                else if (field.FieldType == typeof(Guid) || field.FieldType == typeof(Guid?))
                {
                    // Guid fields hold an observable whose value is an object with an id, so an
                    // unset reference posts an empty string.
                    InputHidden(null, null, null, null, "attr: { name: '" + prefix + field.Name + "' }, value: (" + field.Name + "() == null ? '' : " + field.Name + "().id)");
                }
                else if (field.FieldType == typeof(DateTime) || field.FieldType == typeof(DateTime?))
                {
                    InputHidden(null, null, null, null, "attr: { name: '" + prefix + field.Name + "' }, value: " + field.Name);
                }
                else if (field.FieldType == typeof(int) || field.FieldType == typeof(int?))
                {
                    InputHidden(null, null, null, null, "attr: { name: '" + prefix + field.Name + "' }, value: " + field.Name);
                }
                else if (field.FieldType == typeof(long) || field.FieldType == typeof(long?))
                {
                    InputHidden(null, null, null, null, "attr: { name: '" + prefix + field.Name + "' }, value: " + field.Name);
                }
                else if (field.FieldType == typeof(decimal) || field.FieldType == typeof(decimal?))
                {
                    InputHidden(null, null, null, null, "attr: { name: '" + prefix + field.Name + "' }, value: " + field.Name);
                }
                else if (field.FieldType == typeof(bool) || field.FieldType == typeof(bool?))
                {
                    InputHidden(null, null, null, null, "attr: { name: '" + prefix + field.Name + "' }, value: " + field.Name);
                }
                else if (field.FieldType.IsEnum || field.FieldType.IsNullableEnum())
                {
                    InputHidden(null, null, null, null, "attr: { name: '" + prefix + field.Name + "' }, value: " + field.Name);
                }
                else if (field.FieldType.IsArray)
                {
                    // The array's length goes in its own hidden field under the bare field name,
                    // so the parser can size the array before reading the indexed entries.
                    InputHidden(null, prefix + field.Name, null, null, "attr: { name: '" + prefix + field.Name + "' }, value: " + field.Name + "().length");

                    var valueType = field.FieldType.GetElementType();

                    using (Div(null, null, null, "foreach: " + field.Name))
                    {
                        // The prefix embeds '+$index()+' into the quoted name expression, so
                        // nested fields render as e.g. Lines[0].Amount for the first element at
                        // runtime.
                        DisplayHiddenFields(valueType, prefix + field.Name + "['+$index()+'].");
                    }
                }
            }
        }

        private void DisplayTempFieldIfApplicable()
        {
            // Add a random, hidden value so that the page's serialization is always different (preventing client-side caching).
            var app = (HttpApplication)Application;
            // Only the server edition under overload gets the padding; 10000 random bytes give
            // about 13336 Base64 characters.
            if (app.Edition == Edition.Server && app.Overload)
            {
                var random = new Random();
                var data = new byte[10000]; // Ensure the page is large enough to be chunked.
                random.NextBytes(data);
                InputHidden(name: "temp", value: Convert.ToBase64String(data));
            }
        }
    }

    /// <summary>Inline styles the report forms give their inputs.</summary>
    internal static class FormStyle
    {
        internal static string WidthString(int pixels) => "width: " + pixels + "px";
    }
}
