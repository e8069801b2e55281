/*
 * Builds the edit form for a custom field definition. It emits HTML through the Form base helpers,
 * and client-side binding expressions tie each input to a property of the field being edited.
 * PreGet reconciles the form's Type with the stored object first, and InnerGet uses that Type to
 * decide how much of the form to render. Inner custom fields get only the label, position and
 * show-on-view inputs. Other fields also get a list-column checkbox, a field-type picker, and
 * dropdown, size and default-text sections that show or hide on the client as FieldType changes.
 */
using HttpFramework;
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using Manager.Model.Enums;
using System;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.CustomFields
{
    internal sealed class CustomFieldForm : Form<CustomField>
    {
        /// <summary>
        /// Category of custom field this form edits, and the value that picks which inputs InnerGet
        /// renders. Callers set it when creating a field; for an existing field PreGet overwrites
        /// it from the stored object.
        /// </summary>
        public Guid Type;

        protected override void PreGet(CustomField o)
        {
            // A null Key means a new field, so the new object takes the Type the form was opened
            // with. Otherwise the stored field's Type wins, so the sections rendered always match
            // the saved field even if the caller passed a different Type.
            if (this.Key == null)
            {
                o.Type = this.Type;
            }
            else
            {
                this.Type = o.Type;
            }
        }

        protected override string Text
        {
            get { return Strings.CustomField; }
        }

        protected override void InnerGet()
        {
            using (this.Table())
            using (this.Tr())
            {
                using (this.Td())
                using (this.Div(@class: "form-group"))
                {
                    using (this.Label())
                    {
                        this.Write(Strings.Label);
                    }
                    // Name is the one required input in this row; Position beside it may be left
                    // blank.
                    this.InputText(required: true, @class: "form-control input-sm", style: "width: 300px", bind: "value: Name");
                }

                using (this.Td(style: "padding-left: 5px"))
                using (this.Div(@class: "form-group"))
                {
                    using (this.Label())
                    {
                        this.Write(Strings.Position);
                    }
                    this.InputText(required: false, placeholder: Strings.Optional, @class: "form-control input-sm", style: "width: 80px; text-align: center", bind: "value: Position");
                }
            }

            // For inner custom fields the list-column checkbox is not rendered at all, so
            // DisplayOnList is never offered. The same check below also drops the type, size and
            // default-text inputs.
            if (!CustomFields.IsInnerCustomField(this.Type))
            {
                using (this.Div(@class: "form-group"))
                {
                    using (this.Label(@class: "checkbox", style: "margin-bottom: 0px; min-height: none"))
                    {
                        this.InputCheckbox(style: "margin-top: 2px", bind: "checked: DisplayOnList");
                        this.Write(Strings.ShowCustomFieldAsColumn);
                    }
                }
            }

            using (this.Div(@class: "form-group"))
            {
                using (this.Label(@class: "checkbox", style: "margin-bottom: 0px; min-height: none"))
                {
                    this.InputCheckbox(style: "margin-top: 2px", bind: "checked: DisplayOnView");
                    this.Write(Strings.ShowCustomFieldOnView);
                }
            }

            if (!CustomFields.IsInnerCustomField(this.Type))
            {
                using (this.Div(@class: "form-group"))
                {
                    using (this.Label())
                    {
                        this.Write(Strings.Type);
                    }
                    using (this.Div(@class: "controls"))
                    {
                        // Option values are enum member names from ToString, and the visible:
                        // expressions below compare FieldType against those same strings.
                        using (this.Select(bind: "value: FieldType, select2"))
                        {
                            this.Option(value: CustomFieldStyle.SingleLineText.ToString(), text: Strings.SingleLineText);
                            this.Option(value: CustomFieldStyle.ParagraphText.ToString(), text: Strings.ParagraphText);
                            this.Option(value: CustomFieldStyle.DropdownList.ToString(), text: Strings.DropdownList);
                            this.Option(value: CustomFieldStyle.Image.ToString(), text: Strings.Image);
                        }
                    }
                }

                // Shown only while FieldType is DropdownList; the placeholder asks for one option
                // per line.
                using (this.Div(@class: "form-group", bind: "visible: (FieldType() == '" + CustomFieldStyle.DropdownList.ToString() + "')"))
                {
                    using (this.Label())
                    {
                        this.Write(Strings.OptionsForDropdownList);
                    }
                    using (this.Div(@class: "controls"))
                    {
                        this.Textarea(required: true, @class: "form-control input-sm", style: "height: 100px; width: 250px", placeholder: Strings.OneOptionPerLine, bind: "value: DropdownValues");
                    }
                }

                // Size applies only to the two text styles, so it is hidden for dropdown lists and
                // images.
                using (this.Div(@class: "form-group", bind: "visible: (FieldType() == '" + CustomFieldStyle.SingleLineText.ToString() + "' || FieldType() == '" + CustomFieldStyle.ParagraphText.ToString() + "')"))
                {
                    using (this.Label())
                    {
                        this.Write("Size");
                    }
                    using (this.Div(@class: "controls"))
                    {
                        using (this.Select(bind: "value: FieldSize, select2"))
                        {
                            this.Option(value: CustomFieldSize.Small.ToString(), text: Strings.Small);
                            this.Option(value: CustomFieldSize.Medium.ToString(), text: Strings.Medium);
                            this.Option(value: CustomFieldSize.Large.ToString(), text: Strings.Large);
                        }
                    }
                }

                // These rules pair with the css bindings on the default-value inputs below, which
                // build a class name from a prefix plus FieldSize(). For example, choosing Medium
                // gives a single-line field the class makeSingleTextMedium, which is 300px wide. A
                // paragraph field gets makeMultiTextMedium, which is 500px wide. Both sides use
                // ToString, so renaming a CustomFieldSize member keeps them in step.
                using (this.Style())
                {
                    this.Write(".makeSingleText" + CustomFieldSize.Small.ToString() + " { width: 100px }");
                    this.Write(".makeSingleText" + CustomFieldSize.Medium.ToString() + " { width: 300px }");
                    this.Write(".makeSingleText" + CustomFieldSize.Large.ToString() + " { width: 500px }");
                    this.Write(".makeMultiText" + CustomFieldSize.Small.ToString() + " { width: 300px }");
                    this.Write(".makeMultiText" + CustomFieldSize.Medium.ToString() + " { width: 500px }");
                    this.Write(".makeMultiText" + CustomFieldSize.Large.ToString() + " { width: 700px }");
                }

                using (this.Div(@class: "form-group", bind: "visible: (FieldType() == '" + CustomFieldStyle.SingleLineText.ToString() + "' || FieldType() == '" + CustomFieldStyle.ParagraphText.ToString() + "')"))
                {
                    using (this.Label())
                    {
                        this.Write("Default text");
                    }
                    // Two inputs bind the same DefaultValue, and only the one matching the current
                    // FieldType is visible. Switching between single-line and paragraph therefore
                    // keeps the text already entered.
                    using (this.Div(@class: "controls", bind: "visible: (FieldType() == '" + CustomFieldStyle.SingleLineText.ToString() + "')"))
                    {
                        this.InputText(@class: "form-control input-sm", bind: "value: DefaultValue, css: 'makeSingleText'+FieldSize()");
                    }
                    using (this.Div(@class: "controls", bind: "visible: (FieldType() == '" + CustomFieldStyle.ParagraphText.ToString() + "')"))
                    {
                        this.Textarea(@class: "form-control input-sm", style: "height: 100px", bind: "value: DefaultValue, css: 'makeMultiText'+FieldSize()");
                    }
                }
            }
        }
    }
}
