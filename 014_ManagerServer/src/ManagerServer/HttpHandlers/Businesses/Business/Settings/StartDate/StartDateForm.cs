/*
 * Renders the update-only form for the business start date, made of one date input bound to Date
 * and a help paragraph describing the setting.
 */
using HttpFramework;
using HttpFramework.Html;
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using System;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.StartDate
{
    [NamespaceEntry]
    internal sealed class StartDateForm : Form<Manager.Model.StartDate>
    {
        public Guid? Type;

        protected override string Text
        {
            get { return Strings.StartDate; }
        }

        /// <summary>
        /// Always true: this form updates the existing start date rather than creating one.
        /// </summary>
        protected override bool IsUpdateOnly
        {
            get { return true; }
        }

        protected override void InnerGet()
        {
            using (this.Div(@class: "form-group"))
            {
                using (this.Label())
                {
                    this.Write(Strings.StartDate);
                }
                using (this.Div(@class: "controls"))
                {
                    this.InputDate("Date", null);
                }
                using (this.P(@class: "help-block"))
                {
                    this.Write(Strings.StartDateDescription);
                }
            }
        }
    }
}
