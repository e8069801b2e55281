/*
 * Renders a generic editing page for one model object of type T and accepts the JSON that page
 * posts back. Get finds the object by Key or makes a blank one, then emits script and style
 * references, culture setup for Globalize and the datepicker, a Knockout view model holding the
 * object, subclass markup from InnerGet, inputs for the business's custom fields, and footer
 * buttons limited by user permissions and the lock date. The emitted script posts
 * ko.toJSON(viewModel) back to this page's URL. Post repeats the permission and lock-date checks,
 * deserializes the body with four lenient converters, assigns the key, lets the subclass adjust
 * the object, stores it and records an audit entry. Subclasses supply Text and may override the
 * virtual hooks, which Get and Post call in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Reflection;
using HttpFramework;
using HttpFramework.Html;
using ManagerServer.Extensions;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using SQLite;

namespace ManagerServer.HttpHandlers
{
	/// <summary>
	/// T must derive from Manager.Model.Object and have a parameterless constructor, because Get
	/// builds a blank T for new or missing objects and Post deserializes into T.
	/// </summary>
	public abstract class Form<T> : Form where T : Manager.Model.Object, new()
	{
		/// <summary>
		/// Written as the panel heading and passed to Template as the page title.
		/// </summary>
		protected abstract string Text { get; }
		/// <summary>
		/// When true, the footer shows only an Update button, whether or not a Key is present, and
		/// never Create or Delete.
		/// </summary>
		protected virtual bool IsUpdateOnly {
			get {
				return false;
			}
		}
		
		/// <summary>
		/// Chooses between 30px and 0px padding for the panel body.
		/// </summary>
		protected virtual bool Padding {
			get {
				return true;
			}
		}

		/// <summary>
		/// Date compared with the lock date in both Get and Post; returning null turns the
		/// lock-date check off for this form.
		/// </summary>
		protected virtual DateTime? GetTransactionDate (T o)
		{
			return null;
		}

		/// <summary>
		/// Used as the data-bind of the div that wraps the custom-field inputs.
		/// </summary>
		protected virtual string GetDatabindForCustomFieldsForm ()
		{
			return null;
		}

		/// <summary>
		/// Runs after the object is loaded or created but before the transaction date is read and
		/// before the view model is written, so changes made here show up in the page.
		/// </summary>
		protected virtual void PreGet (T o)
		{
		}
		
		/// <summary>
		/// Sealed, so subclasses change the page only through Text, the virtual properties and the
		/// hooks.
		/// </summary>
		public sealed override void Get()
		{
			// Default return URL, used after a successful create, update or delete; it starts as
			// the business's start page.
			var cancel = new ManagerServer.HttpHandlers.Businesses.Business.Start
			{
				FileID = this.FileID
			}.ToUrl();
			
			// Without a business file there is no start page, so the list of businesses is used
			// instead.
			if (this.FileID == null || this.FileID == Guid.Empty)
			{
				cancel = new ManagerServer.HttpHandlers.Businesses.Businesses().ToUrl();
			}
			// A referrer GUID is resolved to a URL; if that gives an empty string, the previous
			// cancel URL is kept.
			if (this.Referrer != null)
			{
				cancel = HttpFramework.HttpHandler.UrlFromGuid(this.Referrer.Value).IfEmptyReplaceWith(cancel);
			}
			
			var t = default(T);
			
			// SingleOrDefault throws if two objects of type T in the file share this key.
			if (this.Key != null)
			{
				t = this.Objects.Get(this.FileID ?? Guid.Empty).OfType<T>().SingleOrDefault(x => x.Key == this.Key.Value);
				// OfType<T> also matches subclasses of T, so this rejects any object whose runtime
				// type is not exactly T.
				if (t != null && !t.GetType().Equals(typeof(T)))
				{
					throw new Exception(t.GetType().FullName + "!=" + typeof(T).FullName);
				}
				// A key that matches nothing still gets a blank object with that key, so a later
				// Post stores it under the same key.
				if (t == null)
				{
					t = new T { Key = this.Key.Value };
				}
			}
			else
			{
				t = new T();
			}
			this.PreGet (t);
			// The lock date is a single object stored under the fixed key Serialization.LockDate;
			// it may be absent.
			var lockDate = this.Objects.Get(this.FileID ?? Guid.Empty).OfType<LockDate>().SingleOrDefault(x => x.Key == Serialization.LockDate);
			var td = this.GetTransactionDate(t);
			// Everything written inside this block goes into the page template, which is closed
			// when the block ends.
			using (new Template(this, this.Text))
			{
				// Each resource URL carries the assembly version as a query string, so browsers
				// fetch fresh copies when the version changes.
				this.Script("resources/jquery/jquery-1-8-2-min.js" + "?v=" + typeof(Template).Assembly.GetName().Version.ToString());
				this.Script("resources/jquery/jquery-ui-1-9-2-custom-min.js" + "?v=" + typeof(Template).Assembly.GetName().Version.ToString());
				this.Script("resources/knockoutjs/knockout.js" + "?v=" + typeof(Template).Assembly.GetName().Version.ToString());
				this.Script("resources/knockoutjs/knockout-sortable.js" + "?v=" + typeof(Template).Assembly.GetName().Version.ToString());
				this.Script("resources/knockoutjs/knockout-dictionary.js" + "?v=" + typeof(Template).Assembly.GetName().Version.ToString());
				this.Script("resources/jquery/globalize.js" + "?v=" + typeof(Template).Assembly.GetName().Version.ToString());
				
				this.Script("resources/bootstrap/js/bootstrap-min.js" + "?v=" + typeof(Template).Assembly.GetName().Version.ToString());
				this.Script("resources/select2/select2.js" + "?v=" + typeof(Template).Assembly.GetName().Version.ToString());
				this.Script("resources/datepicker/bootstrap-datepicker.js" + "?v=" + typeof(Template).Assembly.GetName().Version.ToString());
				this.Script("resources/typeahead/typeahead-min.js" + "?v=" + typeof(Template).Assembly.GetName().Version.ToString());
				this.Script("resources/autosize/jquery-autosize-min.js" + "?v=" + typeof(Template).Assembly.GetName().Version.ToString());
				
				// Stylesheets append the version right after "?" with no parameter name; it serves
				// only to change the URL.
				this.LinkStylesheet("resources/select2/select2.css?" + typeof(Template).Assembly.GetName().Version.ToString());
				this.LinkStylesheet("resources/typeahead/typeahead.css?" + typeof(Template).Assembly.GetName().Version.ToString());
				this.LinkStylesheet("resources/datepicker/bootstrap-datepicker3.css?" + typeof(Template).Assembly.GetName().Version.ToString());
				
				// The culture is captured once here and used for the datepicker's day and month
				// names.
				var ci = Thread.CurrentThread.CurrentCulture;
				using (var TAG1 = this.Script())
				{
					// Defines a Globalize culture named "default" with the current culture's group
					// and decimal separators and group sizes, and always 2 decimals; for example,
					// sizes {3} give "groupSizes: [3]".
					Write("Globalize.addCultureInfo(\"default\", { numberFormat: { pattern: [ \"-n\" ], decimals: \"2\", \",\": \"" + Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator + "\", \".\": \"" + Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator + "\", groupSizes: [" + string.Join(",", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSizes.Select(x => x.ToString()).ToArray()) + "], \"+\": \"+\", \"-\": \"-\" } });");
					Write("Globalize.culture(\"default\");");
				}
				using (var TAG1 = this.Script())
				{
					// Overwrites the datepicker's 'en' names with the current culture's names.
					// MonthNames and AbbreviatedMonthNames have 13 entries with an empty last one,
					// so Take(12) drops it.
					Write("$.fn.datepicker.dates['en'].daysMin = [" + string.Join (",", ci.DateTimeFormat.ShortestDayNames.Take(7).Select (x => StringExtensions.EncodeJsString(x)).ToArray()) + "];");
					Write("$.fn.datepicker.dates['en'].months = [" + string.Join (",", ci.DateTimeFormat.MonthNames.Take(12).Select (x => StringExtensions.EncodeJsString(x)).ToArray()) + "];");
					Write("$.fn.datepicker.dates['en'].monthsShort = [" + string.Join (",", ci.DateTimeFormat.AbbreviatedMonthNames.Take(12).Select (x => StringExtensions.EncodeJsString(x)).ToArray()) + "];");
					Write("$.fn.datepicker.dates['en'].today = " + ManagerServer.Globalization.Strings.Today.EncodeJsString() + ";");
				}
				
				using (var TAG1 = this.Script())
				{
					// Adds getDecimals to numbers if it is missing. It counts decimal places after
					// rounding to 10 digits to remove float noise. For example, 1.25 gives "25"
					// and 0 exponent, so 2; 1e-7 gives no fraction and exponent -7, so 0 - (-7) =
					// 7.
					Write("if (!Number.prototype.getDecimals) {\n");
					Write("    Number.prototype.getDecimals = function() {\n");
					Write("        var num = parseFloat(this.toFixed(10));\n");
					Write("        var match = ('' + num).match(/(?:\\.(\\d+))?(?:[eE]([+-]?\\d+))?$/);\n");
					Write("        if (!match)\n");
					Write("            return 0;\n");
					Write("        return Math.max(0, (match[1] ? match[1].length : 0) - (match[2] ? +match[2] : 0));\n");
					Write("    }\n");
					Write("}");
				}
				// Writes the object as the Knockout view model; the ready handler written below
				// binds the page to a global named viewModel and posts it back.
				using (var TAG1 = this.Script()) this.WriteKnockoutViewModelWithData((object)t);
				using (this.Div (cssClass:
					                 "panel panel-default")) {
					using (this.Div (cssClass: "panel-heading")) {
						using (this.Span (cssClass: "header")) {
							Write (this.Text);
						}
					}
					// The panel body's padding depends on Padding; the colours and shadow are
					// fixed.
					using (this.Div(cssClass: "panel-body", style: "background-color: #f9f9f9; box-shadow: inset 0px 1px 0px #fff; padding: " + (this.Padding ? "30px" : "0px"))) {
						// Subclass markup comes first, so custom fields always appear below the
						// form's own inputs.
						this.InnerGet ();
						using (var div = this.Div(databind: this.GetDatabindForCustomFieldsForm())) {
							// Looks for a public field (not a property) named CustomFields; custom
							// fields are rendered only when it exists and is a Dictionary<Guid,
							// string>.
							var property = typeof(T).GetField("CustomFields");
							if (property != null) {
								if (property.FieldType == typeof(Dictionary<Guid, string>)) {
									// A null dictionary is treated as empty, so every field falls
									// back to its default or an empty value.
									var customFields = (Dictionary<Guid, string>)(property.GetValue(t) ?? new Dictionary<Guid, string> ());
									// Some object types share custom-field definitions. Bank
									// payments and receipts use the BankTransaction set, cash
									// payments and receipts use CashTransaction, recurring sales
									// invoices use SalesInvoice, and recurring payslips use
									// Payslip.
									var type = Serialization.GetGuidByType (typeof(T));
									if (type == Serialization.BankPayment) {
										type = Serialization.BankTransaction;
									}
									if (type == Serialization.BankReceipt) {
										type = Serialization.BankTransaction;
									}
									if (type == Serialization.CashPayment) {
										type = Serialization.CashTransaction;
									}
									if (type == Serialization.CashReceipt) {
										type = Serialization.CashTransaction;
									}
									if (type == Serialization.RecurringSalesInvoice) {
										type = Serialization.SalesInvoice;
									}
									if (type == Serialization.RecurringPayslip) {
										type = Serialization.Payslip;
									}
									// Fields with a Position come first in ascending order,
									// unpositioned ones last (int.MaxValue), and ties are broken
									// by name. For example, positions 2, none and 1 render as 1,
									// 2, none.
									foreach (var customField in this.Objects.Get(this.FileID.Value).OfType<CustomField>().Where(x => x.Type == type).OrderBy(x => x.Position ?? int.MaxValue).ThenBy(x => x.Name)) {
										// A new object (no Key) starts with the field's default
										// value; a stored value wins when present. This value is
										// only used to mark the selected option of a List field;
										// the other inputs get their value through Knockout.
										var value = string.Empty;
										if (this.Key == null) {
											value = customField.DefaultValue;
										}
										if (customFields.ContainsKey(customField.Key)) {
											value = customFields[customField.Key];
										}
										using (this.Div (cssClass: "form-group")) {
											using (this.Label ()) {
												Write (customField.Name);
												using (this.Span (style: "color: #999; font-weight: normal")) {
													Write (" ("+ManagerServer.Globalization.Strings.CustomField+")");
												}
											}
											// Binds to the view model's CustomFields entry whose
											// key is the field GUID in "N" format (32 hex digits,
											// no hyphens).
											var dataBind = "CustomFields.get('" + (customField.Key.ToString ("N")) + "')";
											// Free text widths: small 100px, medium 300px, large
											// 500px.
											if (customField.FieldType == Manager.Model.Enums.CustomFieldStyle.Free) {
												var fieldWidth = "100px";
												if (customField.FieldSize == Manager.Model.Enums.CustomFieldSize.Medium) {
													fieldWidth = "300px";
												}
												if (customField.FieldSize == Manager.Model.Enums.CustomFieldSize.Large) {
													fieldWidth = "500px";
												}
												this.InputText(style: "width: " + fieldWidth, cssClass: "form-control input-sm", databind: "value: " + dataBind);
											}
											// Multi-line widths: small 300px, medium 500px, large
											// 700px, always 100px high.
											if (customField.FieldType == Manager.Model.Enums.CustomFieldStyle.MultiLine) {
												var fieldWidth = "300px";
												if (customField.FieldSize == Manager.Model.Enums.CustomFieldSize.Medium) {
													fieldWidth = "500px";
												}
												if (customField.FieldSize == Manager.Model.Enums.CustomFieldSize.Large) {
													fieldWidth = "700px";
												}
												this.Textarea (style: "width: "+fieldWidth+"; height: 100px", cssClass: "form-control input-sm", databind: "value: " + dataBind);
											}
											if (customField.FieldType == Manager.Model.Enums.CustomFieldStyle.List) {
												using (this.Div ()) {
													// List options come one per line from
													// DropdownValues; blank and whitespace-only lines
													// are dropped.
													var values = (customField.DropdownValues ?? string.Empty).Split (new [] { '\n' }).Where (x => !string.IsNullOrWhiteSpace (x)).ToArray ();
													using (this.Select (style: "min-width: 150px", databind: "select2, value: " + dataBind, attributes:
                                                        new Tuple<string, string>("placeholder", ManagerServer.Globalization.Strings.Empty))) {
														// The leading empty option lets select2 show the
														// placeholder and allows the field to be cleared.
														this.Option();
														var selected = false;
														foreach (var item in values) {
															var isSelected = item == value;
															if (isSelected) {
																selected = true;
															}
															this.Option(value: item, selected: isSelected).InnerText = item;
														}
														// A stored value that is no longer among the options
														// is still added and selected, so opening and saving
														// the form does not lose it.
														if (! selected && ! string.IsNullOrWhiteSpace(value)) {
															this.Option(value: value, selected: true).InnerText = value;
														}
													}
												}
											}
											// Value fields are plain text inputs with a fixed
											// 300px width.
											if (customField.FieldType == Manager.Model.Enums.CustomFieldStyle.Value) {
												this.InputText(style: "width: 300px", cssClass: "form-control input-sm", databind: "value: " + dataBind);
											}
										}
									}
								}
							}
						}
					}
					using (this.Div(cssClass: "panel-footer", style: "padding: 15px 30px")) {
						// An existing object dated on or before the lock date gets a message
						// instead of buttons. New objects always get buttons; Post checks their
						// date when submitted.
						if (this.Key != null && lockDate != null && lockDate.Date != null && td != null && lockDate.Date.Value >= td.Value)
						{
							using (this.Span(style: "font-weight: bold; text-shadow: 1px 1px 0px #fff; color: #999; font-size: 12px")) {
								Write("Lock date is in place as at " + lockDate.Date.Value.ToLocalShortDisplayString() + ". You can only update or delete transactions dated after this date.");
							}
						} else {
							// Hidden spinner that the button scripts show during a request.
							this.Img("resources/ajax-loader.gif", style: "display: none; margin-right: 10px").Id = "ajaxIndicator";
							var displayCreateButton = true;
							var displayUpdateButton = true;
							var displayDeleteButton = true;
							// Only users of type Free are restricted; any other user, or no user,
							// keeps all three buttons.
							var currentUser = this.GetCurrentUser();
							if (currentUser != null && currentUser.Type == UserType.Free) {
								// Permissions live in the Guid.Empty file and are matched by
								// business and user.
								var userGroup = this.Objects.Get(Guid.Empty).OfType<UserPermissions>().FirstOrDefault(x => x.Business == this.FileID && x.User == currentUser.Key); 
								// A missing record becomes NotPermitted. Only PartialAccess
								// narrows the flags below, so every other access type leaves them
								// all true.
								if (userGroup == null) {
									userGroup = new UserPermissions ();
									userGroup.AccessType = AccessType.NotPermitted;
									userGroup.PermittedActions = default(PermittedActions);
								}
								if (userGroup != null && userGroup.AccessType == AccessType.PartialAccess) {
									// Read hides create, update and delete; AddAndRead allows only
									// create; AddUpdateRead allows create and update.
									if (userGroup.PermittedActions == Manager.Model.PermittedActions.Read) {
										displayCreateButton = false;
										displayUpdateButton = false;
										displayDeleteButton = false;
									} else if (userGroup.PermittedActions == Manager.Model.PermittedActions.AddAndRead) {
										displayUpdateButton = false;
										displayDeleteButton = false;
									} else if (userGroup.PermittedActions == Manager.Model.PermittedActions.AddUpdateRead) {
										displayDeleteButton = false;
									}
								}
							}
							if (! this.IsUpdateOnly) {
								if (this.Key == null) {
									if (displayCreateButton) {
										// Split button: btnCreate plus a dropdown holding
										// btnCreateAndAddAnother. The ready script attaches
										// handlers by these ids.
										using (this.Div (cssClass: "btn-group")) {
											this.InputButton ("btnCreate", displayValue: ManagerServer.Globalization.Strings.Create, cssClass: "btn btn-primary", style: "font-weight: bold");
											using (var div = this.Button (cssClass: "btn btn-primary dropdown-toggle", toggle: "dropdown")) {
												using (this.Span (cssClass: "caret")) {
													// Empty
												}
											}
											using (this.Ul (cssClass: "dropdown-menu")) {
												using (this.Li ()) {
													this.InputButton ("btnCreateAndAddAnother", displayValue: ManagerServer.Globalization.Strings.CreateAndAddAnother, cssClass: "btn btn-link");
												}
											}
										}
									} else {
										// This disabled Create button has no id, so no click
										// handler is attached to it.
										this.InputButton (displayValue: ManagerServer.Globalization.Strings.Create, cssClass: "btn btn-primary disabled", style: "font-weight: bold");
										using (this.Span (style: "margin-left: 20px; font-weight: bold; text-shadow: 1px 1px 0px #fff; color: #999; font-size: 12px")) {
											Write ("Administrator has disabled \"Create\" button");
										}
									}
								} else {
									// True when any object in the file reports that it contains
									// this key; such objects turn Delete into a link to the
									// linked-objects page instead of the btnDelete button.
									var childObjects = this.Objects.Get(this.FileID ?? Guid.Empty).Any(x => x.Contains(this.Key.Value));
									// When updating is not allowed, the button keeps its id but
									// gets the "disabled" class.
									this.InputButton (id: "btnUpdate", displayValue: ManagerServer.Globalization.Strings.Update, cssClass: "btn btn-success" + (displayUpdateButton ? string.Empty : " disabled"), style: "font-weight: bold");
									this.Write("&nbsp;&nbsp;");
									if (displayDeleteButton && childObjects) {
										var cancelDelete2 = new ManagerServer.HttpHandlers.Businesses.Business.LinkedObjects
										{
											FileID = this.FileID,
											Key = this.Key.Value
										}.ToUrl();
										using (this.A (cancelDelete2, cssClass: "btn btn-danger", style: "font-weight: bold")) {
											this.Write (ManagerServer.Globalization.Strings.Delete);
										}
									} else {
										this.InputButton (id: "btnDelete", displayValue: ManagerServer.Globalization.Strings.Delete, cssClass: "btn btn-danger" + (displayDeleteButton ? string.Empty : " disabled"), style: "font-weight: bold");
									}
									// Explains which buttons are disabled; when only update is
									// disabled, no message is shown.
									if (! displayUpdateButton && ! displayDeleteButton) {
										using (this.Span (style: "margin-left: 20px; font-weight: bold; text-shadow: 1px 1px 0px #fff; color: #999; font-size: 12px")) {
											Write ("Administrator has disabled \"Update\" and \"Delete\" buttons");
										}
									} else if (! displayDeleteButton) {
										using (this.Span (style: "margin-left: 20px; font-weight: bold; text-shadow: 1px 1px 0px #fff; color: #999; font-size: 12px")) {
											Write ("Administrator has disabled \"Delete\" button");
										}
									}

								}
							} else {
								// Update-only forms show just this button, styled as primary
								// rather than success.
								this.InputButton (id: "btnUpdate", displayValue: ManagerServer.Globalization.Strings.Update, cssClass: "btn btn-primary" + (displayUpdateButton ? string.Empty : " disabled"), style: "font-weight: bold");
								if (!displayUpdateButton) {
									using (this.Span (style: "margin-left: 20px; font-weight: bold; text-shadow: 1px 1px 0px #fff; color: #999; font-size: 12px")) {
										Write ("Administrator has disabled \"Update\" button");
									}
								}
							}
						}
					}
				}
				// Before Knockout processes a textarea with class autosize, this defers autosize
				// on it. The callback measures a hidden clone and resizes the regular text inputs
				// and select2 boxes in the same table row. It stores the row height in
				// data-select2height for select2 boxes created later. For example, height 20 gives
				// 32px inputs, 8px bottom padding and data-select2height 30.
				using (var TAG1 = this.Script()) {
					Write("ko.bindingProvider.instance.preprocessNode = function(node) {");
					Write("if ($(node).is('textarea') && $(node).hasClass('autosize')) {");
					Write("setTimeout(function() {");
					Write("$(node).autosize({ append: '\\n', callback: function() { var clone = $(this).clone().css({ 'position': 'absolute', 'left': '-1000px' }).appendTo('body'); var height = clone.height(); clone.remove(); var tr = $(this).parent().parent(); tr.find('input[type=text].regular').css('height', (height+12)+'px'); tr.find('input[type=text].regular').css('padding-bottom', (height-12)+'px'); $.each(tr.find('input[type=text].regular'), function() { /* Riddiculous but fixes rendering bug on IE */ var value = $(this).val(); $(this).val(''); $(this).val(value); }); tr.attr('data-select2height', height+10); tr.find('.select2-choice').css('height', (height+12)+'px'); } });");
					Write("}, 0);");
					Write("}");
					Write("}");
					// select2data keeps the whole select2 data object in the observable. For a
					// select, it copies the chosen option's data-TaxCode, data-Account,
					// data-currency and data-type into that object and strips element, disabled
					// and locked before storing. An input with data-autocomplete instead loads
					// pages by ajax, sending Term, Page and FilterBy. On update, an input receives
					// the data object and a select gets data.id or is cleared.
					Write(@"
ko.bindingHandlers.select2data = {
    init: function(element, valueAccessor, allBindingsAccessor) {

        var select2options = {};
        if ($(element).is('select'))
        {
            select2options.width = $(element).attr('data-width');
            select2options.allowClear = ($(element).attr('data-placeholder'));
            select2options.formatNoMatches = function() { return " + StringExtensions.EncodeJsString(ManagerServer.Globalization.Strings.NoMatchesFound) + @"; };
            if (select2options.allowClear) select2options.placeholder = $(element).attr('data-placeholder');
        }

        if ($(element).is('input') && $(element).attr('data-autocomplete'))
        {
            var select2options = {
                allowClear: true,
                placeholder: ' ',
                formatNoMatches: function() { return " + StringExtensions.EncodeJsString(ManagerServer.Globalization.Strings.NoMatchesFound) + @"; },
                formatSearching: function() { return " + StringExtensions.EncodeJsString(ManagerServer.Globalization.Strings.Searching) + @"; },
                ajax:
                {
                    url: $(element).attr('data-autocomplete'),
                    dataType: 'json',
                    width: 'copy',
                    data: function (term, page) { return { Term: term, Page: page, FilterBy: $(element).attr('data-autocomplete-filterby') } },
                    results: function(data, page) { return data; }
                }};
            select2options.width = $(element).attr('data-width');
        }
        $(element).select2(select2options);
        var tr = $(element).select2('container').closest('tr');
        if (tr.attr('data-select2height'))
        {
            $(element).select2('container').find('.select2-choice').height(tr.attr('data-select2height'));
        }

        ko.utils.registerEventHandler(element, 'change', function ()
        {
            var observable = valueAccessor();
            var data = $(element).select2('data');
            if (data != null)
            {
                data = jQuery.extend(true, {}, data);
                if ($(element).is('select'))
                {
                    data.TaxCode = $(element).find('option:selected').attr('data-TaxCode');
                    data.Account = $(element).find('option:selected').attr('data-Account');
                    data.currency = $(element).find('option:selected').attr('data-currency');
                    data.type = $(element).find('option:selected').attr('data-type');
                }
                delete data.element;
                delete data.disabled;
                delete data.locked;
            }
            observable(data);
        });

        ko.utils.domNodeDisposal.addDisposeCallback(element, function() {
            $(element).select2('destroy');
        });
    },
    update: function(element, valueAccessor) {
        var data = ko.utils.unwrapObservable(valueAccessor());
        if ($(element).is('input'))
        {
            $(element).select2('data', data);
        }
        if ($(element).is('select'))
        {
            if (data == null) $(element).select2('val', '');
            else $(element).select2('val', data.id);
        }
    }
};");
				
				
					// select2text stores only the selected text in the observable (null when
					// cleared), and wraps it back as { text: value } on update. Otherwise it
					// builds options like select2data.
					Write (@"
ko.bindingHandlers.select2text = {
    init: function(element, valueAccessor, allBindingsAccessor) {

        var select2options = {};
        select2options.width = $(element).attr('data-width');
        select2options.allowClear = ($(element).attr('data-placeholder'));
        select2options.formatNoMatches = function() { return " + StringExtensions.EncodeJsString(ManagerServer.Globalization.Strings.NoMatchesFound) + @"; };
        if (select2options.allowClear) select2options.placeholder = $(element).attr('data-placeholder');

        if ($(element).attr('data-autocomplete'))
        {
            var select2options = {
                allowClear: true,
                placeholder: ' ',
                formatNoMatches: function() { return " + StringExtensions.EncodeJsString(ManagerServer.Globalization.Strings.NoMatchesFound) + @"; },
                formatSearching: function() { return " + StringExtensions.EncodeJsString(ManagerServer.Globalization.Strings.Searching) + @"; },
                ajax:
                {
                    url: $(element).attr('data-autocomplete'),
                    dataType: 'json',
                    width: 'copy',
                    data: function (term, page) { return { Term: term, Page: page, FilterBy: $(element).attr('data-autocomplete-filterby') } },
                    results: function(data, page) { return data; }
                }};
            select2options.width = $(element).attr('data-width');
        }
        $(element).select2(select2options);
        var tr = $(element).select2('container').closest('tr');
        if (tr.attr('data-select2height'))
        {
            $(element).select2('container').find('.select2-choice').height(tr.attr('data-select2height'));
        }

        ko.utils.registerEventHandler(element, 'change', function ()
        {
            var observable = valueAccessor();
            var data = $(element).select2('data');
            if (data != null)
            {
                observable(data.text);
            }
            else
            {
                observable(null);
            }
        });

        ko.utils.domNodeDisposal.addDisposeCallback(element, function() {
            $(element).select2('destroy');
        });
    },
    update: function(element, valueAccessor) {
        var data = ko.utils.unwrapObservable(valueAccessor());
        if (data == null) $(element).select2('data', null);
        else $(element).select2('data', { text: data });
    }
};");
				

					// select2 only turns a select into a select2 box and destroys it on disposal;
					// it does not sync a value, so value comes from a separate value binding.
					Write (@"
ko.bindingHandlers.select2 = {
    init: function(element, valueAccessor, allBindingsAccessor) {

        var select2options = {};
        if ($(element).is('select'))
        {
            select2options.width = $(element).attr('data-width');
            select2options.allowClear = ($(element).attr('data-placeholder'));
            select2options.formatNoMatches = function() { return " + StringExtensions.EncodeJsString(ManagerServer.Globalization.Strings.NoMatchesFound) + @"; };
            if (select2options.allowClear) select2options.placeholder = $(element).attr('data-placeholder');
        }

        $(element).select2(select2options);

        ko.utils.domNodeDisposal.addDisposeCallback(element, function() {
            $(element).select2('destroy');
        });
    },
};");

					// Reading the observable subscribes this binding to it, so every change to the
					// bound value triggers an autosize resize.
					Write ("ko.bindingHandlers.autosize = {\n" +
						"                            update: function (element, valueAccessor) {\n" +
						"                                ko.utils.unwrapObservable(valueAccessor());\n" +
						"                                $(element).trigger('autosize.resize');\n" +
						"                            }\n" +
						"                        };");
					// fadeVisible sets the initial visibility instantly and then slides the
					// element up or down on later changes.
					Write (@"
ko.bindingHandlers.fadeVisible = {
    init: function(element, valueAccessor) {
        var value = valueAccessor();
        $(element).toggle(ko.unwrap(value));
    },
    update: function(element, valueAccessor) {
        var value = valueAccessor();
        ko.unwrap(value) ? $(element).slideDown() : $(element).slideUp();
    }
};");
					// typeahead appends "&query=%QUERY" to the bound URL, so that URL must already
					// contain a query string. A selected suggestion's value is written to the
					// element's value binding if it has one.
					Write (@"
ko.bindingHandlers.typeahead = {
    init: function(element, valueAccessor, allBindingsAccessor) {
        var value = valueAccessor();
        var allBindings = allBindingsAccessor();
        $(element).typeahead({
            remote: {
                url: ko.unwrap(value)+'&query=%QUERY'
            }
        });
        if (allBindings.value)
        {
            $(element).on('typeahead:selected', function (object, datum) {
                allBindings.value(datum.value);
            });
        }
    }
};");
					// Backspace is blocked everywhere except in editable text, password, file,
					// email, search and date inputs and textareas. Read-only or disabled ones are
					// blocked too.
					Write (@"// Prevent the backspace key from navigating back.
$(document).unbind('keydown').bind('keydown', function (event) {
    var doPrevent = false;
    if (event.keyCode === 8) {
        var d = event.srcElement || event.target;
        if ((d.tagName.toUpperCase() === 'INPUT' && 
             (
                 d.type.toUpperCase() === 'TEXT' ||
                 d.type.toUpperCase() === 'PASSWORD' || 
                 d.type.toUpperCase() === 'FILE' || 
                 d.type.toUpperCase() === 'EMAIL' || 
                 d.type.toUpperCase() === 'SEARCH' || 
                 d.type.toUpperCase() === 'DATE' )
             ) || 
             d.tagName.toUpperCase() === 'TEXTAREA') {
            doPrevent = d.readOnly || d.disabled;
        }
        else {
            doPrevent = true;
        }
    }

    if (doPrevent) {
        event.preventDefault();
    }
});");
					// Builds the datepicker format from the culture's short date pattern. Letters
					// d, m and y are grouped in the order they first appear, after lowercasing, so
					// month 'M' counts as 'm'. For example, "dd/MM/yyyy" gives "dd/mm/yyyy" and
					// "M/d/yyyy" gives "mm/dd/yyyy".
					var dateFormat = "";
					var gs = from x in CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.ToLowerInvariant ().Where (x => x=='d' || x=='m' || x=='y') group x by x;
					// If day, month or year is missing from the pattern, the ISO-like order is
					// used.
					if (gs.Count () != 3) {
						dateFormat = "yyyy-mm-dd";
					} else {
						var items = new List<string> ();
						foreach (var x in gs) {
							if (x.Key == 'y')
								items.Add ("yyyy");
							if (x.Key == 'm')
								items.Add ("mm");
							if (x.Key == 'd')
								items.Add ("dd");
						}
						// The separator is the first of '/', '-' or '.' found in the pattern, else
						// a space.
						var delimiter = " ";
						var pattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
						if (pattern.Contains ('/'))
							delimiter = "/";
						else if (pattern.Contains ('-'))
							delimiter = "-";
						else if (pattern.Contains ('.'))
							delimiter = ".";
						dateFormat = string.Join (delimiter, items.ToArray ());
					}
					// datePicker keeps the observable as "year-month-day" without zero padding;
					// month 3, day 5 ends in "-3-5". On init it splits an existing value on '-' to
					// set the picker. changeDate and blur write the value back and clearDate sets
					// null. DateTimeJsonConverter reads this format on Post.
					Write (@"
ko.bindingHandlers.datePicker = {
    init: function(element, valueAccessor, allBindingsAccessor) {
        var value = valueAccessor();
        $(element).datepicker({ todayBtn: 'linked', todayHighlight: true, keyboardNavigation: false, assumeNearbyYear: true, autoclose: true, format: '" + dateFormat + @"' });
        var value2 = ko.utils.unwrapObservable(value);
        if (value2)
        {
            var parts = value2.split('-');
            var day = parseInt(parts[2]);
            var month = parseInt(parts[1])-1;
            var year = parseInt(parts[0]);
            $(element).datepicker('update', new Date(year, month, day));
        }
        $(element).datepicker().on('changeDate', function(e){
            var day = e.date.getDate();
            var month = e.date.getMonth()+1;
            var year = e.date.getFullYear();
            value(year+'-'+month+'-'+day);
        });
        $(element).datepicker().on('blur', function() { /* https://github.com/uxsolutions/bootstrap-datepicker/issues/2151 */
            var date = $(element).datepicker('getDate');
            var day = date.getDate();
            var month = date.getMonth()+1;
            var year = date.getFullYear();
            value(year+'-'+month+'-'+day);
        });
        $(element).datepicker().on('clearDate', function(e){
            value(null);
        });
    }
};");
				}
				// Runs on document ready: applies bindings to viewModel, styles typeahead inputs,
				// enables tooltips on titled spans and resizes autosize textareas.
				using (var TAG1 = this.Script()) {
					Write ("\n" +
						"$(function(){\n" +
						"\n" +
						"ko.applyBindings(viewModel);\n" +
						"\n" +
						"$('.ajax-typeahead').on('typeahead:selected', function (object, datum) {\n" +
						"    console.log(datum.value);\n" +
						"});\n" +
							"\n" +
							"$('.tt-query').css('background-color','#fff');\n" +
						"$('span[title]').tooltip();\n" +
						"$('textarea.autosize').trigger('autosize.resize');");
					// Each button shows the spinner, disables itself and posts the view model as
					// JSON to this page's URL. Post answers with the object key. Create then goes
					// to the cancel URL, appending "&Key=" plus that key when AppendKeyToReferrer
					// is true. Create-and-add-another reloads this page, and Update goes to the
					// cancel URL. On error the button is re-enabled and the response text is
					// shown.
					Write ("\n" +
						"$('#btnCreate').click(function() {\n" +
						"    $('#ajaxIndicator').show();\n" +
						"\t$('#btnCreate').attr('disabled', 'disabled');\n" +
						"    $.ajax({\n" +
						"           type: 'POST',\n" +
						"           url: " + this.ToUrl().EncodeJsString() + ",\n" +
						"           data: ko.toJSON(viewModel),\n" +
						"           contentType: 'application/json; charset=utf-8',\n" +
						"           success: function(data)\n" +
						"           {\n" +
						"               var referrer = " + cancel.EncodeJsString() + ";\n" +
						"               if (" + this.AppendKeyToReferrer.ToString ().ToLowerInvariant () + ") referrer = referrer + '&Key='+data;\n" +
						"               $(location).attr('href',referrer);\n" +
						"           },\n" +
						"           error: function(XMLHttpRequest, textStatus, errorThrown)\n" +
						"           {\n" +
						"                $('#ajaxIndicator').hide();\n" +
						"                $('#btnCreate').removeAttr('disabled');\n" +
						"                alert(textStatus);\n" +
						"                alert(errorThrown);\n" +
						"                alert(XMLHttpRequest.responseText);\n" +
						"           }\n" +
						"         });\n" +
						"});\n" +
						"\n" +
						"$('#btnCreateAndAddAnother').click(function() {\n" +
						"    $('#ajaxIndicator').show();\n" +
						"\t$('#btnCreateAndAddAnother').attr('disabled', 'disabled');\n" +
						"    $.ajax({\n" +
						"           type: 'POST',\n" +
						"           url: " + this.ToUrl().EncodeJsString() + ",\n" +
						"           data: ko.toJSON(viewModel),\n" +
						"           contentType: 'application/json; charset=utf-8',\n" +
						"           success: function(data)\n" +
						"           {\n" +
						"               $(location).attr('href', " + this.ToUrl().EncodeJsString() + ");\n" +
						"           },\n" +
						"           error: function(XMLHttpRequest, textStatus, errorThrown)\n" +
						"           {\n" +
						"                $('#ajaxIndicator').hide();\n" +
						"                $('#btnCreateAndAddAnother').removeAttr('disabled');\n" +
						"                alert(XMLHttpRequest.responseText);\n" +
						"           }\n" +
						"         });\n" +
						"});\n" +
						"\n" +
						"$('#btnUpdate').click(function() {\n" +
						"    $('#ajaxIndicator').show();\n" +
						"\t$('#btnUpdate').attr('disabled', 'disabled');\n" +
						"    $.ajax({\n" +
						"           type: 'POST',\n" +
						"           url: " + this.ToUrl().EncodeJsString() + ",\n" +
						"           data: ko.toJSON(viewModel),\n" +
						"           contentType: 'application/json; charset=utf-8',\n" +
						"           success: function(data)\n" +
						"           {\n" +
						"               $(location).attr('href'," + cancel.EncodeJsString() + ");\n" +
						"           },\n" +
						"           error: function(XMLHttpRequest, textStatus, errorThrown)\n" +
						"           {\n" +
						"                $('#ajaxIndicator').hide();\n" +
						"                $('#btnUpdate').removeAttr('disabled');\n" +
						"                alert(XMLHttpRequest.responseText);\n" +
						"           }\n" +
						"         });\n" +
						"});\n" +
							"");
					// The delete handler exists only for existing objects. After confirmation it
					// posts an empty request to FormDelete for this file and key, then goes to the
					// cancel URL.
					if (this.Key != null) {
						Write ("\n" +
							"$('#btnDelete').click(function() {\n" +
							"    if (!confirm(" + ManagerServer.Globalization.Strings.Are_you_sure.EncodeJsString () + ")) return;\n" +
							"\n" +
							"    $('#ajaxIndicator').show();\n" +
							"\t$('#btnDelete').attr('disabled', 'disabled');\n" +
							"    $.ajax({\n" +
							"           type: 'POST',\n" +
							"           url: '" + new FormDelete { FileID = this.FileID, Key = this.Key.Value }.ToUrl () + "',\n" +
							"           success: function(data)\n" +
							"           {\n" +
							"               $(location).attr('href'," + cancel.EncodeJsString () + ");\n" +
							"           },\n" +
							"           error: function(XMLHttpRequest, textStatus, errorThrown)\n" +
							"           {\n" +
							"               $('#ajaxIndicator').hide();\n" +
							"               $('#btnDelete').removeAttr('disabled');\n" +
							"               alert(XMLHttpRequest.responseText);\n" +
							"           }\n" +
							"         });\n" +
							"});\n" +
								"");
					}

					// Closes the document-ready function opened above.
					Write ("});");

				}
			}
		}
		
		/// <summary>
		/// Subclass hook that writes the form's own inputs inside the panel body, before the custom
		/// fields.
		/// </summary>
		protected virtual void InnerGet()
		{
		}
		
		/// <summary>
		/// Called after the key is assigned and before the object is stored, so changes made here
		/// are saved.
		/// </summary>
		protected virtual void BeforeCreateOrUpdate(T o)
		{
		}
		
		/// <summary>
		/// Sealed. It checks permissions, then the lock date, before anything is stored.
		/// </summary>
		public sealed override void Post()
		{
			// Same permission rules as Get, apart from delete: only Free users with PartialAccess
			// are limited, and Read blocks both create and update.
			bool displayCreateButton = true;
			bool displayUpdateButton = true;
			var currentUser = this.GetCurrentUser();
			if (currentUser != null && currentUser.Type == UserType.Free) {
				var userGroup = this.Objects.Get(Guid.Empty).OfType<UserPermissions>().FirstOrDefault(x => x.Business == this.FileID && x.User == currentUser.Key); 
				if (userGroup == null) {
					userGroup = new UserPermissions ();
					userGroup.AccessType = AccessType.NotPermitted;
					userGroup.PermittedActions = default(PermittedActions);
				}
				if (userGroup != null && userGroup.AccessType == AccessType.PartialAccess) {
					if (userGroup.PermittedActions == Manager.Model.PermittedActions.Read) {
						displayCreateButton = false;
						displayUpdateButton = false;
					} else if (userGroup.PermittedActions == Manager.Model.PermittedActions.AddAndRead) {
						displayUpdateButton = false;
					}
				}
			}

			// Whether this is an update or a create depends on the Key in the URL, not on anything
			// in the body.
			if (this.Key != null) {
				if (! displayUpdateButton) {
					this.Response.StatusCode = 400;
					this.Response.Write("You don't have a permission to update this object.");
					return;
				}
			} else {
				if (! displayCreateButton ) {
					this.Response.StatusCode = 400;
					this.Response.Write("You don't have a permission to create this object.");
					return;
				}
			}
			// The whole request body is read as the JSON sent by ko.toJSON(viewModel).
			var json = string.Empty;
			using (var reader = new StreamReader(this.Request.InputStream))
			{
				json = reader.ReadToEnd();
			}
			// Null JSON values are ignored, so such members keep the values a new T starts with.
			// The converters accept the loosely formatted strings the page produces for GUIDs,
			// decimals, integers and dates.
			var n = new Newtonsoft.Json.JsonSerializerSettings ();
			n.NullValueHandling = NullValueHandling.Ignore;
			n.Converters.Add (new DecimalJsonConverter ());
			n.Converters.Add (new IntJsonConverter ());
			n.Converters.Add (new GuidJsonConverter ());
			n.Converters.Add (new DateTimeJsonConverter ());
			var o = JsonConvert.DeserializeObject<T>(json, n);
			// The lock-date check uses the posted object's date. A date equal to the lock date is
			// rejected too (>=).
			var lockDate = this.Objects.Get(this.FileID ?? Guid.Empty).OfType<LockDate>().SingleOrDefault(x => x.Key == Serialization.LockDate);
			if (lockDate != null && lockDate.Date != null) {
				var td = this.GetTransactionDate(o);
				if (td != null && lockDate.Date.Value >= td.Value) {
					this.Response.StatusCode = 400;
					this.Response.Write("No transaction dated before lock date (" + lockDate.Date.Value.ToLocalShortDisplayString() + ") can be created or updated.");
					return;
				}
			}
			// The stored version before the change, used only for the audit message; it stays null
			// on create.
			var originalItem = default(T);
			if (this.Key == null)
			{
				// The key always comes from the server: a new GUID on create, the URL's Key on
				// update. Any key in the body is replaced.
				o.Key = Guid.NewGuid();
			}
			else
			{
				o.Key = this.Key.Value;
				// Looks up the stored object by key in any type; as T gives null if it is not a T.
				originalItem = this.Objects.Get(this.FileID ?? Guid.Empty).SingleOrDefault(x => x.Key == this.Key.Value) as T;
			}
			this.BeforeCreateOrUpdate(o);
			// Put receives the object with its final key after BeforeCreateOrUpdate has run.
			this.Objects.Put(this.FileID ?? Guid.Empty, (Manager.Model.Object)o);
			// The audit entry is written only when a user is known. Any exception here is caught
			// and discarded, so a saved object still returns its key.
			try {
				using (var conn = this.Objects.SQLiteConnectionForAuditTrail ()) {
					if (currentUser != null) {
						conn.Insert(new Manager.ApplicationData.Entry { 
							Action = this.Key != null ? Manager.ApplicationData.EventAction.ModifiedWithValue : Manager.ApplicationData.EventAction.CreatedWithValue,
						                            Key = Guid.NewGuid(),
						                            User = currentUser.Key,
						                            Timestamp = DateTime.UtcNow,
						                            Object = o.Key,
						                            ObjectType = Serialization.GetGuidByType (o.GetType ()),
						                            Business = this.FileID.Value,
						                            Message = GetHtml(originalItem, o)
						                          });
					}
				}
			} catch {
			}
			// The key is the whole response body; the create script appends it to the referrer
			// URL.
			this.Write(o.Key.ToString());
		}

		/// <summary>
		/// Reads GUIDs from the object shape that select2data produces, taking its "id" member. A
		/// token with no child values, such as an empty object or a plain string, gives null.
		/// </summary>
		public class GuidJsonConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				if (objectType == typeof(Guid)) {
					return true;
				}
				if (objectType == typeof(Guid?)) {
					return true;
				}
				return false;
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				var token = JToken.Load(reader);
				if (! token.HasValues) {
					return null;
				}
				// The "id" member must hold a GUID string; otherwise the Guid constructor throws.
				return new Guid(token["id"].ToObject<string>());
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				// Only reading is supported; these converters are registered only for
				// deserialization in Post.
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Keeps only digits, '-' and the first character of the culture's decimal separator, turns
		/// that separator into '.', and parses with the invariant culture. For example, with ',' as
		/// decimal separator, "1.234,56" becomes "1234,56", then "1234.56", and so 1234.56. Blank
		/// or unparsable text gives 0 for decimal and null for decimal?.
		/// </summary>
		public class DecimalJsonConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				if (objectType == typeof(decimal)) {
					return true;
				}
				if (objectType == typeof(decimal?)) {
					return true;
				}
				return false;
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				var text = reader.Value.ToString();
				if (! string.IsNullOrWhiteSpace(text)) {
					var decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
					var cleaned = new string(text.Where(x => char.IsDigit(x) || x.Equals('-') || x.Equals(decimalSeparator[0])).ToArray()).Replace(decimalSeparator[0], '.');
					decimal result;
					if (decimal.TryParse(cleaned, NumberStyles.Number, CultureInfo.InvariantCulture, out result)) {
						return result;
					}
				}
				if (objectType == typeof(decimal)) {
					return decimal.Zero;
				}
				return null;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Parses integers with int.TryParse under the current culture. Blank or unparsable text
		/// gives 0 for int and null for int?.
		/// </summary>
		public class IntJsonConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				if (objectType == typeof(int)) {
					return true;
				}
				if (objectType == typeof(int?)) {
					return true;
				}
				return false;
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				var text = reader.Value.ToString();
				int result;
				if (! string.IsNullOrWhiteSpace(text) && int.TryParse(text, out result)) {
					return result;
				}
				if (objectType == typeof(int)) {
					return 0;
				}
				return null;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Parses the "year-month-day" strings written by the datePicker binding. A year part
		/// longer than four characters is cut to its first four, so "20201" becomes "2020".
		/// Anything else gives DateTimeWithTimeZone.Today for DateTime and null for DateTime?.
		/// </summary>
		public class DateTimeJsonConverter : JsonConverter
		{
			public override bool CanConvert(Type objectType)
			{
				if (objectType == typeof(DateTime)) {
					return true;
				}
				if (objectType == typeof(DateTime?)) {
					return true;
				}
				return false;
			}

			public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				var text = reader.Value.ToString();
				if (! string.IsNullOrWhiteSpace(text)) {
					var parts = text.Split(new [] { '-' });
					if (parts.Length == 3) {
						if (parts[0].Length > 4) {
							parts[0] = parts[0].Substring(0, 4);
						}
						int year, month, day;
						if (int.TryParse(parts[0], out year) && int.TryParse(parts[1], out month) && int.TryParse(parts[2], out day)) {
							return new DateTime(year, month, day);
						}
					}
				}
				if (objectType == typeof(DateTime)) {
					return Manager.DateTimeWithTimeZone.Today;
				}
				return null;
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}
