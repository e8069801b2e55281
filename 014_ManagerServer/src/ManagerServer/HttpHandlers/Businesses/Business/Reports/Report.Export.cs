using System.Net;

namespace ManagerServer.HttpHandlers.Businesses.Business.Reports
{
  public abstract partial class Report
  {
    /// <summary>One line of the export text: the values tab-separated, so they paste into a spreadsheet's cells.</summary>
    void WriteValues(string[] values) => Write(WebUtility.HtmlEncode(string.Join("\t", values)) + "\n");
  }
}
