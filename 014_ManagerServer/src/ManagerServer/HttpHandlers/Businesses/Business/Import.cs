/*
 * Runs a two-step paste import for any model object type. GET shows a textarea for tab-separated
 * spreadsheet text. The first POST parses that text and renders a preview whose column headers are
 * dropdowns of in-built and custom fields. A second POST, flagged by Import=true and resending the
 * hidden text, builds one new object per row, stores them all and redirects to the page the
 * subclass names. Subclasses supply only the field list and that page. Restricted users are
 * refused on both GET and POST, and no state is kept between requests.
 */
using HttpFramework.Html;
using ManagerServer.Extensions;
using ManagerServer.Globalization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace ManagerServer.HttpHandlers.Businesses.Business
{
	/// <summary>
	/// T needs a parameterless constructor so each pasted row can become a new instance.
	/// </summary>
	abstract class Import<T> : HtmlResource
		where T : Manager.Model.Object, new()
	{
		public sealed class FormData
		{
			public sealed class Column
			{
				public string FieldName;
			}

			public string Content;
			public bool Import;
			public Column[] Columns;
		}

		public sealed class Field
		{
			public string DisplayName, FieldName;
			/// <summary>
			/// Required only adds an asterisk to the option label. Post never checks it.
			/// </summary>
			public bool Required;
		}

		internal class MyDataRow : List<LINQtoCSV.DataRowItem>, LINQtoCSV.IDataRow
		{
		}

		protected abstract Field[] GetFields();

		protected abstract HttpHandler GetReferrer();

		public override void Get()
		{
			using (new Template(this, Strings.Import))
			{
				var user = this.GetCurrentUser();
				var userIsRestricted = user != null && user.Type == Manager.Model.UserType.Restricted;
				if (userIsRestricted)
				{
					this.Write("This section is available to administrators only.");
				}
				else
				{
					using (this.Form(ToUrl(), null, "POST"))
					using (this.Div(null, "panel panel-default"))
					{
						using (this.Div(null, "panel-heading"))
						using (this.Span(null, "header"))
							this.Write(Strings.Import);

						using (this.Div(null, "panel-body", "background-color: #f9f9f9; padding: 30px; box-shadow: inset 0px 1px 0px #fff;"))
						using (this.Div(null, "form-group"))
						{
							using (this.Label())
								this.Write("Copy data from a spreadsheet and paste it into the text field below");
							this.Textarea(null, "form-control input-sm", "width: 100%; height: 200px", "Content");

							using (this.P(className: "help-block", style: "margin-bottom: 5px"))
								this.Write("It is strongly recommended you backup this accounting file before importing in case the import will not import your data correctly and you will require to revert the import.");

							using (this.Div())
							{
								string href = new Backup { FileID = this.FileID }.ToUrl();
								const string style = "font-weight: bold";
								using (this.A(href, null, "btn btn-default btn-sm", style))
									this.Write(Strings.Backup);
							}
						}

						using (this.Div(null, "panel-footer", "padding: 15px 30px"))
						{
							this.InputSubmit(null, "btn-primary btn", "font-weight: bold", null, null, Strings.Next);
						}
					}
				}
			}
		}

		public override void Post()
		{
			var user = this.GetCurrentUser();
			if (user != null && user.Type == Manager.Model.UserType.Restricted)
			{
				using (new Template(this, Strings.Import))
					this.Write("This section is available to administrators only.");
				return;
			}

			var formData = HttpFramework.Serialization.Parse<FormData>(this.Request.Form);
			var content = formData.Content;

			// Tab separation matches text copied from spreadsheet cells. No header row is assumed,
			// so every line becomes a data row.
			var descr = new LINQtoCSV.CsvFileDescription { SeparatorChar = '\t', FirstLineHasColumnNames = false };
			var context = new LINQtoCSV.CsvContext();
			// Null Content is read as empty, which gives no rows and redirects back to the blank
			// form.
			var stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(content ?? ""));
			var reader = new System.IO.StreamReader(stream);
			var rows = context.Read<MyDataRow>(reader, descr);
			if (!rows.Any())
			{
				this.Response.RedirectLocation = this.ToUrl();
				return;
			}

			var import = formData.Import;
			// The widest row sets the column count, so shorter rows are padded with empty cells.
			// For example, rows of 3 and 5 cells give 5 columns.
			var columns = rows.Max(x => x.Count);

			var fields = GetFields();

			// Only custom fields defined for T's type GUID are offered, sorted by name.
			var customFields = Objects.Get(FileID.Value).OfType<Manager.Model.CustomField>().Where(x => x.Type == Manager.Serialization.GetGuidByType(typeof(T))).OrderBy(x => x.Name).ToArray();

			if (import)
			{
				var currentCulture = Thread.CurrentThread.CurrentCulture;
				var columnNames = formData.Columns.Select(x => x.FieldName).ToArray();
				// Column choices map to T's public fields by name through reflection.
				var options = typeof(T).GetFields().ToDictionary(x => x.Name);
				var list = new List<Manager.Model.Object>();
				foreach (var row in rows)
				{
					var obj = new T();
					// Every row gets a fresh key, so importing the same text twice creates
					// duplicates rather than updating existing objects.
					obj.Key = Guid.NewGuid();
					var customFieldValues = new Dictionary<Guid, string>();
					for (var i = 0; i < columns; i++)
					{
						string cell = null;
						if (row.Count > i)
							cell = row[i].Value;

						// Blank cells and columns left on "-" (an empty name) leave the field at
						// its default.
						if (!string.IsNullOrWhiteSpace(cell))
						{
							if (!string.IsNullOrWhiteSpace(columnNames[i]))
							{
								if (options.ContainsKey(columnNames[i]))
								{
									var fieldInfo = options[columnNames[i]];
									object value = null;

									// Only string and decimal fields are set. Mapped fields of any
									// other type stay unset.
									if (fieldInfo.FieldType == typeof(string))
									{
										value = cell;
									}
									// Every character except digits, '.', ',' and '-' is dropped,
									// and the rest is parsed in the current culture. For example,
									// "$1,234.50" becomes "1,234.50", which en-US parses as
									// 1234.50. A failed parse leaves the field unset.
									if (fieldInfo.FieldType == typeof(decimal) || fieldInfo.FieldType == typeof(decimal?))
									{
										var valueString = String.Join("", (from x in cell
																		   where Char.IsDigit(x) || x == '.' || x == ',' || x == '-'
																		   select x));
										decimal valueNumeric;
										if (Decimal.TryParse(valueString, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, currentCulture, out valueNumeric))
										{
											value = valueNumeric;
										}
									}

									if (value != null)
										fieldInfo.SetValue(obj, value);
								}
								else if (columnNames[i].StartsWith("CustomField."))
								{
									// The text after the prefix is the custom field key written
									// into the preview's option value.
									var key = new Guid(columnNames[i].Substring("CustomField.".Length));
									customFieldValues.Add(key, cell);
								}
							}
						}
					}

					// Custom values are assigned only when T has a CustomFields field. The
					// dictionary may be empty.
					if (options.ContainsKey("CustomFields"))
					{
						var customFieldsProperty = options["CustomFields"];
						customFieldsProperty.SetValue(obj, customFieldValues);
					}

					list.Add(obj);
				}

				// Every row is built before anything is stored, so a failure while building a row
				// comes before any Put.
				foreach (var obj in list)
					Objects.Put(this.FileID.Value, obj);

				this.Response.RedirectLocation = this.GetReferrer().ToUrl();
			}

			if (!import)
			{
				using (new Template(this, "Import"))
				using (this.Form(ToUrl(), null, "POST"))
				{
					// The pasted text is carried forward hidden so the second post parses the same
					// rows again.
					this.Textarea(null, null, "display: none", "Content", null, formData.Content);
					this.InputHidden(null, "Columns", columns.ToString());
					// This makes the next submit take the import branch.
					this.InputHidden(null, "Import", true.ToString());

					using (this.Div(className: "panel panel-default"))
					{
						using (this.Div(className: "panel-heading"))
						{
							using (this.Span(className: "header"))
								this.Write("Import");
						}

						using (this.Table(className: "table table-striped"))
						{
							using (this.THead())
							using (this.Tr())
							{
								for (var i = 0; i < columns; i++)
								{
									using (this.Th())
									{
										// The indexed name binds the choice for column i to
										// formData.Columns[i].FieldName on the next post.
										var name = "Columns[" + i + "].FieldName";
										using (this.Select(null, null, "width: 100%", null, null, name, false))
										{
											// The empty value leaves the column unmapped.
											this.Option(null, null, null, "", null, "-");

											using (this.OptGroup(label: "In-built"))
											{
												foreach (var field in fields)
												{
													this.Option(null, null, null, field.FieldName, null, (field.DisplayName + (field.Required ? "*" : "")));
												}
											}
											
											using (this.OptGroup(label: Strings.CustomFields))
											{
												foreach (var option in customFields)
												{
													this.Option(null, null, null, "CustomField." + option.Key.ToString(), null, option.Name);
												}
											}
										}
									}
								}
							}

							// Only the first ten rows are previewed, but every row is imported.
							foreach (var row in rows.Take(10))
							{
								using (this.Tr())
								{
									for (var i = 0; i < columns; i++)
									{
										using (this.Td())
										{
											if (row.Count > i)
												this.Write(row[i].Value);
										}
									}

								}
							}
						}

						using (this.Div(className: "panel-footer", style: "padding: 15px 30px"))
						{
							this.InputSubmit(null, "btn-primary btn", "font-weight: bold", null, null, Strings.Import);
						}
					}
				}
			}
		}
	}
}
