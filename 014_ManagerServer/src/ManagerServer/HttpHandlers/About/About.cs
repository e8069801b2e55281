/*
 * Renders the About page inside the site template: a panel with an icon, the running assembly's
 * version, a website link chosen by the application's edition and, for languages other than US or
 * British English, a sorted list of the translators credited for the current language. Elements
 * are nested through using blocks, so the block structure mirrors the markup structure.
 */
using HttpFramework;
using Manager;
using ManagerServer.Globalization;
using Manager.Query;
using System;
using System.Linq;
using Tuple = System.Tuple<string, string>;
using Language = Manager.Query.Language;

namespace ManagerServer.HttpHandlers.About
{
	internal sealed class About : HtmlResource
	{
		public About()
		{
		}

		public override void Get()
		{
			using (new Template(this, "About"))
			{
				using (this.Div(null, "print-reset", "padding: 50px; background-color: #fff; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc", null, null))
				{
					using (this.Table(null, null, "width: 100%", null, null))
					{
						using (this.Tr(null, null, null, null, new string[0]))
						{
							using (this.Td(null, null, "width: 1px; padding-right: 20px", null, null, null))
							{
								this.Img("resources/icon-iphone4.png", null, null, null, null, null, null, null);
							}
							using (this.Td(null, null, "vertical-align: middle", null, null, null))
							{
								Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
								using (this.Span(null, null, "font-weight: bold; line-height: 200%", null, null, null))
								{
									this.Write(string.Concat("Manager ", version.ToString(3)));
								}
								this.Br();
								HttpApplication application = (HttpApplication)this.Application;
								// The three edition checks are independent, so an edition other
								// than Free, Cloud or Server gets no link. Only the Free link
								// opens in a new window (target "_blank").
								if (application.Edition == Edition.Free)
								{
									using (this.A("https://www.vendor.example", null, null, "font-weight: bold; line-height: 200%", null, null, null, null, "_blank", null, null, null, null, null, null, null, null))
									{
										this.Write("www.vendor.example");
									}
								}
								if (application.Edition == Edition.Cloud)
								{
									using (this.A("https://www.vendor.example/cloud", null, null, "font-weight: bold; line-height: 200%", null, null, null, null, null, null, null, null, null, null, null, null, null))
									{
										this.Write("www.vendor.example/cloud");
									}
								}
								if (application.Edition == Edition.Server)
								{
									using (this.A("https://www.vendor.example/server", null, null, "font-weight: bold; line-height: 200%", null, null, null, null, null, null, null, null, null, null, null, null, null))
									{
										this.Write("www.vendor.example/server");
									}
								}
							}
						}
					}
					// The translator section is skipped entirely for en-US and en-GB.
					LanguageInfo language = Language.GetLanguage(this.Objects);
					if (language.Name != "en-US" && language.Name != "en-GB")
					{
						// Translators.Values holds (name, language) pairs. Pairs whose Item2
						// equals the current language name are kept, projected to the name in
						// Item1, and sorted with the default string comparer.
						string[] translators = (
							from x in (from x in Translators.Values
							where x.Item2 == language.Name
							select x).Select<System.Tuple<string, string>, string>((System.Tuple<string, string> x) => x.Item1)
							orderby x
							select x).ToArray<string>();
						// With no matching translators, the rule and the heading are omitted as
						// well as the list.
						if (translators.Any<string>())
						{
							this.Hr();
							using (this.Label(null, null, "font-weight: bold", null, null, null))
							{
								this.Write(Strings.Translators);
							}
							using (this.Div(null, null, null, null, null))
							{
								this.Write(string.Join(", ", translators));
							}
						}
					}
				}
			}
		}
	}
}
