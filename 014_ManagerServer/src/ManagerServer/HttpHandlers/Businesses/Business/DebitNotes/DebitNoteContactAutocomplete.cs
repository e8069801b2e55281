using HttpFramework;
using Manager;
using Manager.Model;
using ManagerServer.Extensions;
using System;
using System.Linq;

namespace ManagerServer.HttpHandlers.Businesses.Business.DebitNotes
{
    /// <summary>
    /// Resource that supplies autocomplete results for debit note contacts in JSON format.
    /// </summary>
    sealed class DebitNoteContactAutocomplete
        : HtmlResource
    {
        /// <summary>
        /// The search term supplied by the user.
        /// </summary>
        public string Term;

        /// <summary>
        /// The page index of results.
        /// </summary>
        public int Page;

        /// <summary>
        /// Handles GET requests to the resource.
        /// </summary>
        public override void Get()
        {
            Response.ContentType = "text/json";

            // Sorted by name before filtering and paging so page boundaries stay stable between
            // requests.
            var objects = Objects.Get(FileID.Value).OfType<Supplier>().OrderBy(x => x.Name).ToArray();
            if (!string.IsNullOrWhiteSpace(Term))
            {
                objects = objects.Where(x => x.Name.Contains(Term, StringComparison.CurrentCultureIgnoreCase)
                    || (x.Code ?? string.Empty).Contains(Term, StringComparison.CurrentCultureIgnoreCase)).ToArray();
            }

            // Get the objects specific to this page.
            objects = objects.Skip((Page - 1) * 10).ToArray();

            Write("{ \"more\": ");
            // "more" is true when at least 10 results remain, so exactly 10 remaining reports more
            // even though the next page is empty.
            Write(objects.Length < 10 ? "false" : "true");
            Write(", \"results\": [");
            // Text is shown as "Code - Name" when a code exists, otherwise just the name, and is
            // escaped for JSON.
            Write(string.Join(", ", objects.Take(10).Select(x => "{ \"id\": \"" + x.Key.ToString() + "\", \"text\": " + ((string.IsNullOrWhiteSpace(x.Code) ? "" : x.Code + " - ") + x.Name).EncodeJsString() + " }").ToArray()));
            Write("]}");
        }
    }
}
