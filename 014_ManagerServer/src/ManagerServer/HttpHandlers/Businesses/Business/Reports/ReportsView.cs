/*
 * Renders the business's reports index page. Before rendering, each GET processes every obsolete
 * ReportTransformation and ObsoleteSingleton entity. The page lists the visible reports in
 * sections by category. Users allowed into the report transformation area also see a section of
 * localized report transformations for the business's country. If the business has no country set,
 * they see the business's own published transformations instead. Every link is built with the
 * index's own URL encoded as bytes. A POST redirects back to the page.
 */
using Manager;
using ManagerServer.Globalization;
using Manager.Model;
using ManagerServer.Extensions;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports
{
    sealed class ReportsView : BusinessTemplate
    {
        internal override string GetTitle() => Strings.Reports;

        protected override void InnerGet2()
        {
            // ToArray takes a snapshot first, so the loop does not enumerate the live data while
            // Process runs.
            foreach (Manager.Model.Obsolete.Obsolete74.ReportTransformation entity in ApplicationData.Get(this.FileID).OfType<Manager.Model.Obsolete.Obsolete74.ReportTransformation>().ToArray())
                ApplicationData.Process(this.FileID, entity.Key, null, null);

            foreach (Manager.Model.Obsolete.ObsoleteSingleton entity in ApplicationData.Get(this.FileID).OfType<Manager.Model.Obsolete.ObsoleteSingleton>().ToArray())
                ApplicationData.Process(this.FileID, entity.Key, null, null);

            // These bytes are passed to every ToUrl call on the page, so every link is built with
            // the same context.
            byte[] bytes = Encoding.UTF8.GetBytes(this.ToUrl(null));
            // All reports are fetched here; hidden ones are dropped only when the sections are
            // built.
            Extensions.Reports.Item[] reports = Extensions.Reports.GetReports(this).GetAll();

            using (var view = this.Div())
            using (var panel = this.Panel())
            using (var header = this.Header())
            {
                this.Write(Strings.Reports);
                // Which reports the index offers is chosen on CustomizeReports.
                if (this.GetCurrentUserPermissions(this.FileID).FullAccess)
                    using (this.A(new CustomizeReports { FileID = this.BusinessKey, Key = Manager.Model.Object.GetGuidByType(typeof(Manager.Model.Reports)) }.ToUrl(bytes), style: "margin-left: 20px; font-size: 12px"))
                        this.Write(Strings.Customize);
            }

            // One shared class string styles every report link, including the dark-theme variants
            // appended below.
            var style = $"block p-4 border-t border-x last:border-b last:rounded-b-lg border-neutral-200 hover:bg-neutral-100 hover:no-underline";
            style += $" dark:hover:bg-slate-800 dark:border-slate-700";

            using (var view = this.Div(_class: "pt-8 lg:columns-2 2xl:columns-3"))
            {
                // GroupBy keeps categories in the order they first appear, and a category with no
                // visible report gets no section.
                foreach (IGrouping<string, Extensions.Reports.Item> grouping in reports.Where(x => x.Visible).GroupBy(x => x.Category))
                {
                    using (var reportList = this.Div(_class: "break-inside-avoid-column pb-8"))
                    {
                        using (var panel = this.Panel())
                        using (var header = this.Header()) this.Write(grouping.Key);

                        foreach (Extensions.Reports.Item item in grouping)
                        using (var menu = this.A(item.HttpHandler.ToUrl(bytes), _class: style, style: "font-size: 12px")) this.Write(item.DisplayName);
                    }
                }

                // Access to this area is checked against the namespace of the report
                // transformation list handler.
                if (this.GetCurrentUserPermissions(this.FileID).CanView(typeof(ReportTransformationReports.ReportTransformationReportList).Namespace))
                {
                    BusinessDetails businessDetails = ApplicationData.Get(this.FileID).Single<BusinessDetails>();
                    // The localized object set is chosen by the business's country.
                    Manager.Model.Object[] localReports = Manager.Localizations.Localizations.Get(businessDetails.Country);

                    // The country section is headed by the country's native name and lists its
                    // transformations alphabetically, each linking to its report list.
                    if (localReports.OfType<Manager.Model.ReportTransformation2>().Any())
                    {
                        using (var reportList = this.Div(_class: "break-inside-avoid-column pb-8"))
                        {
                            using (var panel = this.Panel())
                            using (var header = this.Header()) this.Write(Manager.Globalization.Locales.GetNativeName(businessDetails.Country));

                            foreach (ReportTransformation2 reportTransformation in localReports.OfType<ReportTransformation2>().OrderBy(x => x.Name))
                            {
                                var reportTransformationReportList = new ReportTransformationReports.ReportTransformationReportList()
                                {
                                    FileID = this.FileID,
                                    ReportTransformation = reportTransformation.Key
                                };
                                string handlerUrl = reportTransformationReportList.ToUrl(bytes);
                                using (var menu = this.A(handlerUrl, _class: style, style: "font-size: 12px")) this.Write(reportTransformation.Name);
                            }
                        }
                    }

                    // Only a business with no country falls back to its own transformations, and
                    // only the published ones.
                    if (string.IsNullOrWhiteSpace(businessDetails.Country))
                    {
                        if (ApplicationData.Get(this.FileID).OfType<ReportTransformation2>().Any(x => x.Published))
                        {
                            using (var reportList = this.Div(_class: "break-inside-avoid-column pb-8"))
                            {
                                using (var panel = this.Panel())
                                using (var header = this.Header()) this.Write(Strings.ReportTransformations);

                                foreach (ReportTransformation2 reportTransformation in ApplicationData.Get(this.FileID).OfType<ReportTransformation2>().Where(x => x.Published).OrderBy(x => x.Name))
                                {
                                    var reportTransformationReportList = new ReportTransformationReports.ReportTransformationReportList()
                                    {
                                        FileID = this.FileID,
                                        ReportTransformation = reportTransformation.Key
                                    };
                                    string handlerUrl = reportTransformationReportList.ToUrl(bytes);
                                    using (var menu = this.A(handlerUrl, _class: style, style: "font-size: 12px")) this.Write(reportTransformation.Name);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A POST does no work and just redirects the browser to this page's GET URL.
        /// </summary>
        protected override Task InnerPost()
        {
            this.Response.Redirect(this.ToUrl(null));
            return Task.CompletedTask;
        }
    }
}
