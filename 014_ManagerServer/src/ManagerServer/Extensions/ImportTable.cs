/*
 * Renders an HTML table that compares the old and new state of each imported Item. Each row has a
 * row number, one cell per public scalar field of Type, and one cell per named custom field
 * defined for that type. The constructor copies the request, response, application and FileID from
 * an existing handler, so output goes to that handler's response. Type and Items must be set
 * before calling Write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HttpFramework.Html;
using HttpFramework;
using System.Reflection;
using Manager;
using Model = Manager.Model;
using Serialization = Manager.Serialization;

namespace ManagerServer.Extensions
{
	sealed class ImportTable : HttpHandler
	{
		public Type Type;
		public Item[] Items;

		public ImportTable(HttpHandler httpHandler)
		{
			base.Request = httpHandler.Request;
			base.Response = httpHandler.Response;
			base.Application = httpHandler.Application;
			FileID = httpHandler.FileID;
		}

		public void Write()
		{
			var exportableTypes = new[]
			{
				typeof(string),
				typeof(int),
				typeof(int?),
				typeof(decimal),
				typeof(decimal?),
				typeof(bool),
				typeof(bool?),
				typeof(Guid?),
			};

			// Fields named with the "Obsolete_" prefix and fields of any type outside the list
			// above are skipped, so plain Guid and DateTime fields get no column.
			var fields = Type.GetFields().Where(x => !x.Name.StartsWith("Obsolete_")).Where(x => exportableTypes.Contains(x.FieldType)).ToArray();
			// Custom field columns appear only when Type has a field named CustomFields.
			var customFields = Type.GetFields().SingleOrDefault(x => x.Name == "CustomFields");
			var objectTypeKey = Serialization.GetGuidByType(Type);
			// Definitions are grouped by name, so definitions sharing a name become one column
			// that uses the first one's key. Columns are labelled "CustomField[Name]" and sorted
			// by label.
			var actualCustomFields = Objects.Get(FileID.Value).OfType<Model.CustomField>().Where(x => x.Type == objectTypeKey && !string.IsNullOrWhiteSpace(x.Name))
				.GroupBy(x => x.Name).Select(x => new Tuple<string, Guid>("CustomField[" + x.Key + "]", x.First().Key)).OrderBy(x => x.Item1).ToArray();

			using (var table = Table(null, "table table-striped"))
			{
				using (THead())
				{
					using (Tr())
					{
						// Empty narrow header above the row number column.
						using (Th(null, null, "width: 1px")) { }
						foreach (var item in fields)
						{
							using (Th())
							{
								Write(item.Name);
							}
						}
						if (customFields != null)
						{
							foreach (var item in actualCustomFields)
							{
								using (Th())
								{
									Write(item.Item1);
								}
							}
						}
					}
				}
				using (TBody())
				{
					var id = 1;
					foreach (var item in Items)
					{
						using (Tr())
						{
							using (Td(null, null, "background-color: #f5f5f5; border-bottom-width: 1px; box-shadow: 1px 1px 0 #fff inset; color: #656565; text-shadow: 0 1px 0 #fff; text-align: center; font-weight: bold"))
							{
								Write(id.ToString());
							}
							foreach (var fieldInfo in fields)
							{
								// A null object yields empty text, so a row with no OldObject
								// shows every value in green only.
								var newValue = GetText(fieldInfo, item.NewObject);
								var oldValue = GetText(fieldInfo, item.OldObject);

								using (Td())
								{
									if (newValue.Equals(oldValue))
									{
										Write(ConvertNewLineToBr(newValue));
										// continue leaves the using block, so the cell is still
										// closed before the next field.
										continue;
									}
									if (!string.IsNullOrWhiteSpace(oldValue))
									{
										using (Span(style: "color: red; text-decoration: line-through; margin-right: 5px"))
											Write(ConvertNewLineToBr(oldValue));
										// A multi-line old value is followed by a line break, so
										// the new value starts on its own line.
										if (oldValue.Contains('\n'))
											Br();
									}
									if (!string.IsNullOrWhiteSpace(newValue))
										using (Span(style: "color: green"))
											Write(ConvertNewLineToBr(newValue));

								}
							}
							if (customFields != null)
							{
								// Empty dictionaries stand in when an object is null or its
								// CustomFields value is not a Dictionary<Guid, string>.
								var oldCustomFields = new Dictionary<Guid, string>();
								var newCustomFields = new Dictionary<Guid, string>();
								if (item.NewObject != null)
									newCustomFields = customFields.GetValue(item.NewObject) as Dictionary<Guid, string> ?? newCustomFields;
								if (item.OldObject != null)
									oldCustomFields = customFields.GetValue(item.OldObject) as Dictionary<Guid, string> ?? oldCustomFields;
								foreach (var col in actualCustomFields)
								{
									var newValue = string.Empty;
									var oldValue = string.Empty;
									if (newCustomFields.ContainsKey(col.Item2))
										newValue = newCustomFields[col.Item2] ?? string.Empty;
									if (oldCustomFields.ContainsKey(col.Item2))
										oldValue = oldCustomFields[col.Item2] ?? string.Empty;

									using (Td())
									{
										if (newValue.Equals(oldValue))
										{
											Write(ConvertNewLineToBr(newValue));
											// As above, the cell is disposed before moving to the
											// next column.
											continue;
										}
										if (!string.IsNullOrWhiteSpace(oldValue))
										{
											using (Span(style: "color: red; text-decoration: line-through; margin-right: 5px"))
												Write(ConvertNewLineToBr(oldValue));
											if (oldValue.Contains('\n'))
												Br();
										}
										if (!string.IsNullOrWhiteSpace(newValue))
											using (Span(style: "color: green"))
												Write(ConvertNewLineToBr(newValue));
									}
								}
							}
						}
						// Row numbers start at 1 and advance once per item.
						id++;
					}
				}
			}
		}

		/// <summary>
		/// Blank or whitespace-only text renders as nothing; other text has its newlines turned
		/// into br tags.
		/// </summary>
		private string ConvertNewLineToBr(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
				return string.Empty;
			return HtmlSanitizer.ReplaceNewLineWithBrTag(text);
		}

		/// <summary>
		/// Decimals are formatted with ToNumberString and other supported values with ToString;
		/// null values and unsupported types give empty text.
		/// </summary>
		private string GetText(FieldInfo field, Model.Object o)
		{
			if (o == null)
				return string.Empty;
			var value = field.GetValue(o);
			if (value == null)
				return string.Empty;
			if (value is string)
				return (string)value;
			if (value is int)
				return ((int)value).ToString();
			if (value is decimal)
				return ((decimal)value).ToNumberString();
			if (value is bool)
				return ((bool)value).ToString();
			if (value is Guid?)
				return ((Guid?)value).ToString();
			return string.Empty;
		}


		public sealed class Item
		{
			public Model.Object OldObject;
			public Model.Object NewObject;
		}
	}
}
