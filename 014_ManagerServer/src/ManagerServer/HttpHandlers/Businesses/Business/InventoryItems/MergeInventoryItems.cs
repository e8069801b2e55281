/*
 * Shows one group of inventory items that share a code, or a name where the code is empty, and
 * merges the group into a single item the user picks. Get renders the first such group as radio
 * buttons named NewKey and puts every key of the group in a hidden OldKeys field. Post rewrites
 * references to the other keys so they point at the chosen one, then deletes the replaced items.
 * Post redirects back to this page, so the next duplicate group appears until none are left.
 */
using HttpFramework;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.Extensions;
using System;
using System.Linq;
namespace ManagerServer.HttpHandlers.Businesses.Business.InventoryItems
{
  internal sealed class MergeInventoryItems : HtmlResource
  {
    /// <summary>
    /// Bound by Serialization.Parse from the posted fields: OldKeys from the comma-joined hidden
    /// input and NewKey from the checked radio button.
    /// </summary>
    public sealed class FormData
    {
      public Guid[] OldKeys;
      public Guid NewKey;
    }
    public override void Get()
    {
      using (new Template(this, Strings.InventoryItems))
      {
        using (var form = this.Form(null, null, "POST"))
        {
          using (this.Div(null, "panel panel-default", "margin-top: 10px"))
          {
            using (var div = this.Div(null, "panel-heading"))
            {
              using (var span = this.Span(null, "header", "margin-right: 10px"))
              {
                this.Write(Strings.InventoryItems + " - " + Strings.FindAndMerge);
              }
            }

            // Items are grouped by Code, with IfEmptyReplaceWith falling back to Name and then
            // String.Empty, and the key is trimmed. Only groups of two or more count, and only the
            // first such group is shown on each request.
            var items =
              Objects.Get(this.FileID.Value)
                .OfType<Manager.Model.InventoryItem>()
                .GroupBy(x => x.Code.IfEmptyReplaceWith(x.Name).IfEmptyReplaceWith(String.Empty).Trim())
                .Where(x => x.Count() > 1)
                .FirstOrDefault();

            // When no duplicate group exists, only the empty-state panel is drawn, with no table
            // and no submit button.
            if (items == null)
            {
              using (var div = this.Div(null, "well", "text-align: center; padding: 50px"))
              {
                using (var span = this.Span(null, null, "color: #ccc; font-size: 18px; font-weight: bold; text-shadow: 1px 1px 0px #fff"))
                {
                  this.Write(Strings.Empty);
                }
              }
              return;
            }

            var array = items.ToArray();
            using (this.Table(null, "table table-striped"))
            {
              using (this.THead())
              {
                using (this.Tr())
                {
                  using (this.Th(null, null, "width: 1px")) { }
                  using (this.Th()) { this.Write(Strings.Code); }
                  using (this.Th()) { this.Write(Strings.Name); }
                  using (this.Th()) { this.Write(Strings.Description); }
                }
              }
              // Only the first row starts checked, so a NewKey is always posted unless the user
              // changes it.
              var isChecked = true;
              foreach (var item in array)
              {
                using (this.Tr())
                {
                  using (var td = this.Td(null, null, "width: 1px")) { this.InputRadio(null, null, null, "NewKey", item.Key.ToString(), null, isChecked); isChecked = false; }
                  using (var td = this.Td(null, null, "width: 1px; white-space: nowrap")) { this.Write(item.Code); }
                  using (var td = this.Td(null, null, "white-space: nowrap")) { this.Write(item.Name); }
                  using (var td = this.Td()) { this.Write(item.Description); }
                }
              }
            }

            using (var div = this.Div(null, "panel-footer"))
            {
              // The hidden list holds every key in the group, including the one that will be kept;
              // Post filters that one out.
              this.InputHidden(null, "OldKeys", String.Join(",", array.Select(x => x.Key.ToString())));
              this.Img("resources/webalys/_32px/interface-1.png", "opacity: 0.1");
              this.InputSubmit(null, "btn btn-success", "font-weight: bold; margin-left: 10px", null, null, Strings.Merge);
            }

          }
        }
      }
    }
    public override void Post()
    {
      var form = Serialization.Parse<FormData>(this.Request.Form);

      if (form.NewKey == Guid.Empty)
        throw new ArgumentException("NewKey");

      if (form.OldKeys == null || form.OldKeys.Length == 0)
        throw new ArgumentException("OldKeys");

      // The surviving key is dropped from OldKeys so it is neither replaced with itself nor
      // deleted. For example, OldKeys {A,B,C} with NewKey B becomes {A,C}. If only B was posted,
      // nothing is merged and the page just redirects.
      form.OldKeys = form.OldKeys.Where(x => x != form.NewKey).ToArray();
      // ToArray builds the full object list before any Put runs inside the loop. Each object is
      // written back only if at least one Replace call reported a change.
      foreach (var obj in Objects.Get(this.FileID.Value).OfType<Manager.Model.Object>().ToArray())
      {
        var updated = false;
        foreach (var oldKey in form.OldKeys)
        {
          if (obj.Replace(oldKey, form.NewKey))
            updated = true;
        }

        if (updated)
          Objects.Put(this.FileID.Value, obj);
      }

      // Deletion runs after all references have been moved to NewKey, so no stored object is left
      // pointing at a removed item.
      foreach(var item in Objects.Get(this.FileID.Value).OfType<Manager.Model.InventoryItem>().Where(x => form.OldKeys.Contains(x.Key)).ToArray())
      {
        Objects.Remove(this.FileID.Value, item.Key);
      }

      this.Response.Redirect(this.ToUrl());
    }
  }
}
