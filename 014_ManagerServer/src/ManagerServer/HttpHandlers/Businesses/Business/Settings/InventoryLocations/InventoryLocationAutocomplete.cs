/*
 * Answers a dropdown search with a JSON page of inventory locations, shaped as { more, results: [{
 * id, text }] }. Locations are sorted by name, filtered by Term when it is not blank, and paged
 * ten at a time.
 */
using System.Linq;
using HttpFramework;
using Manager;
using Manager.Model;
using ManagerServer.Extensions;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.InventoryLocations
{
	sealed class InventoryLocationAutocomplete : HtmlResource
	{
		public string Term;
		public int Page;

		public override void Get()
		{
			Response.ContentType = "text/json";

			var objects = Objects.Get(FileID.Value).OfType<InventoryLocation>().OrderBy(x => x.Name).ToArray();
			if (!string.IsNullOrWhiteSpace(Term))
				objects = objects.Where(x => Normalization.Search(x.Name, Term)).ToArray();

			// Page counts from 1, so page 2 skips the first 10 matches.
			objects = objects.Skip((Page - 1) * 10).ToArray();
			// more is true whenever ten or more matches remain after the skip.
			Write("{ \"more\": " + (objects.Length < 10 ? "false" : "true") + ", \"results\": [");
			Write(string.Join(", ", objects.Take(10).Select(x => "{ \"id\": \"" + x.Key.ToString() + "\", \"text\": " + x.Name.EncodeJsString() + " }").ToArray()));
			Write("]}");
		}
	}
}
