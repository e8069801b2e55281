using System;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using HttpFramework;
using Manager.Model.Attributes;
using ManagerServer.Extensions;
using ManagerServer.Globalization;
using Microsoft.Extensions.Primitives;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>Base of every page that creates or edits an object of a business.</summary>
    public abstract partial class Form : HtmlResource
    {
        /// <summary>After saving a new object, its key is added to the referrer (the page goes to the new object).</summary>
        public bool AppendKeyToReferrer;

        /// <summary>The page with the form's fields (InnerGet) inside a form posting back to it.</summary>
        internal virtual string GetTitle() => GetType().Name;

        /// <summary>The form posts files (multipart).</summary>
        internal virtual bool Multipart => false;

        protected virtual void InnerGet()
        {
        }

        public override void Get()
        {
            using (new Template(this, GetTitle()))
            using (PostForm(ToUrl(), enctype: Multipart ? HttpFramework.Enctype.MultipartFormData : null))
            {
                InnerGet();
                using (Div(style: "margin-top: 20px"))
                    InputSubmit(@class: "inline-block rounded px-4 py-2 font-bold text-white bg-blue-600", value: Key == null ? Strings.Create : Strings.Update);
            }
        }

        protected bool IsAdministrator() => HttpHandlerExtensions.IsAdministrator(this);

        /// <summary>A new object: a copy of its type's form defaults (FormDefaults keeps them under the type's key) with no key yet, else a blank one.</summary>
        protected T NewObject<T>() where T : Manager.Model.Object, new()
        {
            var o = Objects.Get(FileID.Value).SingleOrDefault<T>(typeof(T).GetGuidByType()) ?? new T();
            o.Key = Guid.Empty;
            return o;
        }

        /// <summary>A field name as words: BillingAddress → Billing address.</summary>
        internal static string Words(string name) =>
            string.Concat(name.Select((c, i) => i > 0 && char.IsUpper(c) && !char.IsUpper(name[i - 1]) ? " " + char.ToLowerInvariant(c) : c.ToString()));
    }

    /// <summary>
    /// A form over one object of type T: shown filled from the stored object (Key) or new, posted
    /// back as fields of the same names. A field marked [Required] in the model must not be empty:
    /// such a post is refused (400) and nothing is stored.
    /// </summary>
    /// <summary>A form over one object of a model (the settings index keys a single object's form by its type).</summary>
    public abstract class VueForm : Form
    {
    }

    public abstract class VueForm<T> : VueForm where T : Manager.Model.Object, new()
    {
        /// <summary>A new object as another page made it (a report's button, a batch operation), as protobuf.</summary>
        public byte[] Data;

        protected virtual string Text => Words(typeof(T).Name);

        internal override string GetTitle() => Text;

        protected virtual void PreGet(T o)
        {
        }

        protected virtual void BeforeCreateOrUpdate(T o)
        {
        }

        /// <summary>The date of the transaction the form posts, or null if there is no date to check.</summary>
        protected virtual DateTime? GetTransactionDate(T o) => null;

        /// <summary>Lets a form fill a new object from the page's own fields (e.g. an imported transaction's); source is the object it is made from, if any.</summary>
        protected virtual void OnSource(T form, Manager.Model.Object source)
        {
        }

        protected T GetObject()
        {
            var o = Key == null ? null : Objects.Get(FileID.Value).OfType<T>().SingleOrDefault(x => x.Key == Key.Value);
            if (o != null)
                return o;
            // A new object takes the values the page's own fields were given (e.g. the bank account it is for).
            o = Data == null ? NewObject<T>() : ProtoBuf.Serializer.Deserialize<T>(new System.IO.MemoryStream(Data));
            o.Key = Key ?? Guid.Empty;
            foreach (var field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                var target = typeof(T).GetField(field.Name);
                var value = field.GetValue(this);
                if (target != null && value != null && target.FieldType.IsAssignableFrom(field.FieldType))
                    target.SetValue(o, value);
            }
            OnSource(o, null);
            return o;
        }

        protected override void InnerGet()
        {
            var o = GetObject();
            PreGet(o);
            InnerGet(o);
        }

        /// <summary>The fields of the form, filled from the object.</summary>
        protected abstract void InnerGet(T o);

        public override void Post()
        {
            var o = GetObject();
            var form = Request.Form;
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(x => x.Name != nameof(Manager.Model.Object.Key)))
            {
                if (field.FieldType.IsArray && field.FieldType.GetElementType().IsClass && field.FieldType.GetElementType() != typeof(string))
                {
                    if (form.Keys.Any(x => x.StartsWith(field.Name + "[")))
                        field.SetValue(o, ParseLines(field.FieldType.GetElementType(), field.Name, form));
                }
                else if (form.ContainsKey(field.Name))
                    field.SetValue(o, Serialization.Convert(form[field.Name], field.FieldType));
                else if (field.FieldType == typeof(bool) && form.ContainsKey(field.Name + ".Present"))
                    field.SetValue(o, false);
            }

            var missing = typeof(T).GetFields().Where(x => x.GetCustomAttribute<RequiredAttribute>() != null && IsEmpty(x.GetValue(o))).Select(x => Words(x.Name)).ToArray();
            if (missing.Length > 0)
            {
                Response.StatusCode = (int)HttpStatusCode.BadRequest;
                Write(WebUtility.HtmlEncode(string.Join(", ", missing) + " required"));
                return;
            }

            // As Form<T>: a new transaction dated on or before the lock date is refused.
            var lockDate = Objects.Get(FileID.Value).OfType<Manager.Model.LockDate>().SingleOrDefault(x => x.Key == Manager.Serialization.LockDate);
            if (Key == null && lockDate?.Date != null && GetTransactionDate(o) <= lockDate.Date.Value)
            {
                Response.StatusCode = (int)HttpStatusCode.BadRequest;
                Response.Write("No transaction dated before lock date (" + lockDate.Date.Value.ToLocalShortDisplayString() + ") can be created.");
                return;
            }

            if (Key == null)
                o.Key = Guid.NewGuid();
            BeforeCreateOrUpdate(o);
            Objects.Put(FileID.Value, o, this.GetCurrentUser()?.Username);

            var back = Referrer == null ? null : HttpHandler.UrlFromGuid(Referrer.Value);
            if (back != null)
                Response.Redirect(AppendKeyToReferrer ? back + (back.Contains("?") ? "&" : "?") + "Key=" + o.Key : back);
            else
                Write(o.Key.ToString());
        }

        static bool IsEmpty(object value) => value == null || (value is string s && string.IsNullOrWhiteSpace(s)) || (value is Guid g && g == Guid.Empty);

        /// <summary>The lines posted as Name[i].Field; a line with no value is left out.</summary>
        static Array ParseLines(Type type, string name, Microsoft.AspNetCore.Http.IFormCollection form)
        {
            var lines = new ArrayList();
            for (var i = 0; form.Keys.Any(x => x.StartsWith(name + "[" + i + "].")); i++)
            {
                var line = Activator.CreateInstance(type);
                var any = false;
                foreach (var key in form.Keys.Where(x => x.StartsWith(name + "[" + i + "].")))
                {
                    var value = form[key];
                    if (!StringValues.IsNullOrEmpty(value) && value.Any(x => !string.IsNullOrWhiteSpace(x)))
                        any |= Serialization.SetMember(line, key.Substring((name + "[" + i + "].").Length), value);
                }
                if (any)
                    lines.Add(line);
            }
            return lines.ToArray(type);
        }
    }

    /// <summary>A form built from its model: one labelled input for each public field of T.</summary>
    public abstract class NakedVueForm<T> : VueForm<T> where T : Manager.Model.Object, new()
    {
        /// <summary>The form takes an image with the object (a scan of its document), kept as the object's attachment.</summary>
        protected virtual bool CanHaveImage() => false;

        /// <summary>Whether the object the form edits holds nothing the business uses (an obsolete feature's form then needs no showing).</summary>
        internal virtual bool IsEmpty(TabsExtensions.Item[] tabs) => false;

        internal override bool Multipart => CanHaveImage();

        protected override void BeforeCreateOrUpdate(T o)
        {
            var image = CanHaveImage() ? Request.Form.Files["Image"] : null;
            if (image == null || image.Length == 0)
                return;
            var attachment = new Manager.Model.Attachment { Key = Guid.NewGuid(), Object = o.Key, Name = image.FileName, IsLocal = true };
            using (var content = new System.IO.MemoryStream())
            using (var connection = Objects.SQLiteConnection(FileID.Value))
            {
                image.CopyTo(content);
                connection.InsertOrReplace(new Manager.ApplicationData.Blob { Key = attachment.Key, Content = content.ToArray() });
            }
            Objects.Put(FileID.Value, attachment, this.GetCurrentUser()?.Username);
        }

        protected override void InnerGet(T o)
        {
            // A field the model keeps off the page (an opening balance, on its own form) gets no input.
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(x => x.Name != nameof(Manager.Model.Object.Key) && !typeof(IDictionary).IsAssignableFrom(x.FieldType) && x.GetCustomAttribute<ScaffoldColumnAttribute>()?.Scaffold != false))
            {
                using (Div(style: "margin-bottom: 12px"))
                {
                    using (Label(@for: field.Name, style: "display: block; font-weight: bold"))
                        Write(WebUtility.HtmlEncode(Words(field.Name)) + (field.GetCustomAttribute<RequiredAttribute>() != null ? " *" : ""));
                    var type = field.FieldType;
                    if (type.IsArray && type.GetElementType().IsClass && type.GetElementType() != typeof(string))
                        Lines(field.Name, type.GetElementType(), (Array)field.GetValue(o));
                    else
                        Input(field, field.Name, field.GetValue(o));
                }
            }
            if (CanHaveImage())
                using (Div(style: "margin-bottom: 12px"))
                {
                    using (Label(@for: "Image", style: "display: block; font-weight: bold"))
                        Write(Words("Image"));
                    Write("<input type=\"file\" id=\"Image\" name=\"Image\" accept=\"image/*\" />");
                }
        }

        void Lines(string name, Type type, Array lines)
        {
            // A line field the model keeps off the page (set by the knockout forms) gets no column.
            var fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(x => x.GetCustomAttribute<ScaffoldColumnAttribute>()?.Scaffold != false).ToArray();
            var count = Math.Max(3, (lines?.Length ?? 0) + 1);
            using (Table(@class: "border-collapse"))
            {
                using (Tr())
                    foreach (var f in fields)
                        using (Th(style: "text-align: left; padding-right: 8px"))
                            Write(WebUtility.HtmlEncode(Words(f.Name)));
                for (var i = 0; i < count; i++)
                {
                    var line = lines != null && i < lines.Length ? lines.GetValue(i) : null;
                    using (Tr())
                        foreach (var f in fields)
                            using (Td(style: "padding-right: 8px"))
                                Input(f, name + "[" + i + "]." + f.Name, line == null ? null : f.GetValue(line));
                }
            }
        }

        void Input(FieldInfo field, string name, object value)
        {
            var type = Nullable.GetUnderlyingType(field.FieldType) ?? field.FieldType;
            var references = field.GetCustomAttribute<ReferencesAttribute>();
            const string style = "border: 1px solid #ccc; padding: 4px";
            if (references != null)
            {
                using (Select(id: name, name: name, style: style))
                {
                    Option(value: "", text: "");
                    // A tax code is one of the business's active ones (its own, the in-built ones it uses, UK VAT flat rate); an account
                    // one of the ledger's (the built-in ones too: accounts receivable, cash at bank, …).
                    var options = references.Type == typeof(Manager.Model.TaxCode) ? this.GetActiveTaxCodes().Select(x => (x.Key, Text: x.Name))
                        : references.Type == typeof(Manager.Query.GeneralLedger.IGeneralLedgerAccount) ? Manager.Query.GeneralLedgerAccounts2.GetAccounts(Objects, FileID.Value).Select(x => (x.Key, Text: x.Name))
                        : Objects.Get(FileID.Value).Where(x => references.Type.IsInstanceOfType(x) && !x.IsFormDefault()).Select(x => (x.Key, Text: x.ToString()));
                    foreach (var x in options.OrderBy(x => x.Text))
                        Option(value: x.Key.ToString(), selected: value is Guid g && g == x.Key, innerText: x.Text);
                    // A line may post a cost recharged to its customer to disbursements recoverable, or recharge it on a sales invoice.
                    if (field.DeclaringType == typeof(Manager.Model.TransactionLine) && field.Name == nameof(Manager.Model.TransactionLine.Account))
                        foreach (var (key, text) in new[] { (Manager.Model.ChartOfAccounts.DisbursementsRecoverable, "Disbursements recoverable"), (Manager.Model.ChartOfAccounts.DisbursementsIncome, "Disbursements income") })
                            Option(value: key.ToString(), selected: value is Guid g && g == key, innerText: text);
                }
            }
            else if (field.DeclaringType == typeof(Manager.Model.BalanceSheetAccount) && field.Name == nameof(Manager.Model.BalanceSheetAccount.Group))
            {
                // The balance sheet's groups, as the balance sheet control account form offers them.
                using (Select(id: name, name: name, style: style))
                {
                    Option(value: "", text: "");
                    foreach (var g in ChartOfAccountsModel.GetModel(this).BalanceSheet.SelectMany(x => new[] { x }.Concat(x.GetAllGroups())))
                        Option(value: g.Key.ToString(), selected: value is Guid k && k == g.Key, innerText: g.GetNameWithPath());
                }
            }
            else if (type.IsEnum)
            {
                using (Select(id: name, name: name, style: style))
                    foreach (var x in Enum.GetNames(type))
                        Option(value: x, selected: value != null && value.ToString() == x, innerText: Words(x));
            }
            else if (type == typeof(bool))
            {
                InputHidden(name: name + ".Present", value: "true");
                InputCheckbox(id: name, name: name, value: "true", @checked: value is true);
            }
            else if (type == typeof(DateTime))
            {
                var date = value is DateTime d && d != default ? d : Manager.DateTimeWithTimeZone.Today;
                Write("<input type=\"date\" id=\"" + WebUtility.HtmlEncode(name) + "\" name=\"" + WebUtility.HtmlEncode(name) + "\" value=\"" + date.ToString("yyyy-MM-dd") + "\" style=\"" + style + "\" />");
            }
            else if (field.Name.EndsWith("Address") || field.Name == "Notes")
            {
                Textarea(id: name, name: name, style: style + "; width: 300px", value: value as string);
            }
            else
                InputText(id: name, name: name, style: style, value: value?.ToString()); // numbers in the format the form is read in
        }
    }
}
