/*
 * Deletes every object of one stored type from the current file. Get offers each runtime type
 * present, sorted by full name and shown with its count, keyed by its serialization GUID; Post
 * removes each object whose type has the posted GUID and reports how many.
 */
using System;
using System.Linq;
using HttpFramework.Html;
using Manager;

namespace ManagerServer.HttpHandlers.Businesses.Business.Internal
{
	internal sealed class Purge : HtmlResource
	{
		public override void Get()
		{
			using (new Template(this, "Purge"))
			using (Form(method: "POST"))
			{
				using (Label()) { Write("Type"); }
				Br();

				using (Select(name: "Type"))
				{
					Option();

					foreach (var x in Objects.Get(FileID.Value)
						.Select(x => x.GetType())
						.GroupBy(x => x)
						.Select(x => new { Type = x.Key, Count = x.Count() })
						.OrderBy(x => x.Type.FullName))
					{
						Option(value: Manager.Serialization.GetGuidByType(x.Type).ToString(), text: x.Type.FullName + " (" + x.Count + ")");
					}
				}

				Br();

				Br();

				InputSubmit();
			}
		}

		public override void Post()
		{
			var form = HttpFramework.Serialization.Parse<FormData>(Request.Form);

			int deleted = 0;

			if (form.Type != null)
			{
				// ToArray takes a snapshot of the matches first, so removals do not change the
				// sequence being looped over.
				foreach (var x in Objects.Get(FileID.Value).Where(x => Manager.Serialization.GetGuidByType(x.GetType()) == form.Type.Value).ToArray())
				{
					Objects.Remove(FileID.Value, x.Key);
					deleted++;
				}
			}

			Response.Write("Deleted " + deleted + " objects");
		}

		public sealed class FormData
		{
			public Guid? Type;
		}
	}
}
