using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Manager.Model.Attributes;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
    /// <summary>
    /// Base of the read-only pages of one object: GetHtml writes the object's sheet, shown in the
    /// business frame or inside another page (the customer portal, HttpHandlers.View).
    /// </summary>
    public abstract class BaseView : BusinessTemplate
    {
        protected override void InnerGet2() => GetHtml();

        public abstract void GetHtml();

        /// <summary>The stored object of the business this view shows, or null.</summary>
        protected Manager.Model.Object GetStoredObject() => Key == null ? null : Objects.Get(BusinessKey).SingleOrDefault(Key.Value);

        /// <summary>Text of a field value: a referenced object by its name, a date by the business's format.</summary>
        protected string Display(FieldInfo field, object value)
        {
            if (value == null)
                return "";
            if (field.GetCustomAttribute<ReferencesAttribute>() != null && value is Guid g)
                return Objects.Get(BusinessKey).SingleOrDefault(g)?.ToString() ?? "";
            if (value is DateTime d)
                return ManagerServer.Extensions.DecimalExtensions.ToLocalShortDisplayString(d);
            if (value is decimal m)
                return ManagerServer.Extensions.DecimalExtensions.ToNumberString(m);
            return value.ToString();
        }
    }

    /// <summary>The view of a transaction of type T: UpdateViewData fills what the sheet shows.</summary>
    public abstract class View<T> : BaseView where T : Manager.Model.Object
    {
        protected T Object => GetStoredObject() as T;

        protected abstract void UpdateViewData(ViewData o);

        public override void GetHtml()
        {
            var o = new ViewData();
            UpdateViewData(o);
            o.Write(this);
        }
    }

    /// <summary>A view built from its model: the object's public fields, one row each.</summary>
    public abstract class NakedView<T> : BaseView where T : Manager.Model.Object
    {
        public override void GetHtml()
        {
            if (!(GetStoredObject() is T o))
                return;
            if (GetEditHandler() is Form edit)
                using (Div(style: "margin-bottom: 12px"))
                using (A(edit.ToUrl(), style: "font-weight: bold"))
                    Write(ManagerServer.Globalization.Strings.Edit);
            InnerGet3(o, Objects.GetBusinessName(BusinessKey));
        }

        /// <summary>The form the view's edit link leads to (none: no link).</summary>
        protected virtual Form GetEditHandler() => null;

        /// <summary>The object's sheet: by default its public fields, one row each.</summary>
        protected virtual void InnerGet3(object o, string name)
        {
            using (Table())
                foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance).Where(x => x.Name != nameof(Manager.Model.Object.Key) && !x.FieldType.IsArray && !typeof(System.Collections.IDictionary).IsAssignableFrom(x.FieldType)))
                    using (Tr())
                    {
                        using (Th(style: "text-align: left; padding-right: 20px"))
                            Write(WebUtility.HtmlEncode(Business.Form.Words(field.Name)));
                        using (Td())
                            Write(WebUtility.HtmlEncode(Display(field, field.GetValue(o))));
                    }
        }
    }
}
