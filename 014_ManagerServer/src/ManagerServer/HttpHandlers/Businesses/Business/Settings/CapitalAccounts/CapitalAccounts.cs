/*
 * Renders the capital accounts settings page in two columns, with members on the left and
 * subaccounts on the right. Each side is a panel whose heading carries a create button. Below the
 * heading comes either a large centred create button when the list is empty, or a striped table
 * with an Edit link per item, sorted by name. Every link targets MemberForm or
 * MemberSubAccountForm and passes this page as the referrer.
 */
using ManagerServer.Extensions;
using HttpFramework;
using ManagerServer.Globalization;
using System.Linq;
using Manager.Model;
using HttpFramework.Html;

namespace ManagerServer.HttpHandlers.Businesses.Business.Settings.CapitalAccounts
{
	[NamespaceEntry]
	internal sealed class CapitalAccounts : HtmlResource
	{
		public override void Get()
		{
			using (Template template = new Template(this, Strings.CapitalAccounts))
			{
				// Grey title bar, drawn with inline styles, above the two panels.
				using (Div(style: "padding: 10px 15px; border-radius: 3px; border: 1px solid #ddd; background-color: #F5F5F5; box-shadow: 1px 1px 0 #FFFFFF inset; color: #CCCCCC; font-size: 14px; font-weight: bold; line-height: 28px; text-shadow: 1px 1px 0 #FFFFFF"))
				{
					Write(Strings.CapitalAccounts);
				}
				using (Table(style:"width: 100%; margin-top: 20px"))
				{
					using (Tr())
					{
						using(Td(style: "width: 50%; vertical-align: top; padding: 0px; padding-right: 10px"))
						{
							// Members for which IsFormDefault() is true are left out of the list;
							// the subaccount query below has no such filter.
							var CapitalAccounts = Objects.Get(FileID.Value)
								.OfType<CapitalAccount>().Where(o => !o.IsFormDefault())
								.OrderBy(x => x.Name)
								.ToArray();
							using(Div(cssClass:"panel panel-default"))
							{
								using(Div(cssClass:"panel-heading"))
								{
									using(Span(cssClass: "header"))
										Write(Strings.Members);
									// No Key is set, so the form opens to create a new member.
									var memberFormHttpHandler = new MemberForm { FileID = FileID, Referrer = ToReferrer() };
									var url = memberFormHttpHandler.ToUrl();
									using(var a = A(url: url, cssClass: "btn btn-default btn-sm", style: "font-weight: bold; margin-left: 10px"))
										Write(Strings.NewMember);
								}
								// With no members, the table is replaced by a well that holds a
								// larger copy of the create button.
								if (!CapitalAccounts.Any())
								{
									using(Div(cssClass:"well", style: "text-align: center; padding: 50px"))
									{
										var memberFormHttpHandler = new MemberForm { FileID = FileID, Referrer = ToReferrer() };
										var url = memberFormHttpHandler.ToUrl();
										using(var a = A(url: url, cssClass: "btn btn-primary btn-lg", style: "font-weight: bold"))
											Write(Strings.NewMember);
									}
								}
								else
								{
									using(var table = Table(cssClass:"table table-striped"))
									{
										using(THead())
										{
											// Icon heading over the narrow Edit column.
											using(Th(style: "text-align: center"))
												Img(src: "resources/webalys/_16px/edition-35.png");
											using(Th())
												Write(Strings.Name);
										}
										foreach (var member in CapitalAccounts)
										{
											// Setting Key opens the form on this member for
											// editing instead of creating a new one.
											var memberFormHttpHandler = new MemberForm { FileID = FileID, Key = member.Key, Referrer = ToReferrer() };
											var url = memberFormHttpHandler.ToUrl();
											using (var tr = Tr())
											{
												// A 1px width shrinks the cell to fit its Edit
												// button.
												using (Td(style: "width: 1px"))
													using (A(url: url, cssClass: "btn-xs btn-default btn"))
														Write(Strings.Edit);
												using (Td())
													Write(member.Name);
											}
										}
									}
								}
							}
						}
						// The right column mirrors the left one for CapitalSubaccount objects,
						// with padding on the opposite side to keep a gap between the panels.
						using (Td(style: "width: 50%; vertical-align: top; padding: 0px; padding-left: 10px"))
						{
							var CapitalSubaccounts = Objects.Get(FileID.Value)
								.OfType<CapitalSubaccount>()
								.OrderBy(x => x.Name)
								.ToArray();
							using(Div(cssClass:"panel panel-default"))
							{
								using(Div(cssClass:"panel-heading"))
								{
									using(Span(cssClass: "header"))
										Write(Strings.SubAccounts);
									var memberSubAccountFormHttpHandler = new MemberSubAccountForm { FileID = FileID, Referrer = ToReferrer() };
									var url = memberSubAccountFormHttpHandler.ToUrl();
									using(var a = A(url: url, cssClass: "btn btn-default btn-sm", style: "font-weight: bold; margin-left: 10px"))
										Write(Strings.NewSubAccount);
								}
								// The empty case shows the large create button, as it does for
								// members.
								if (!CapitalSubaccounts.Any())
								{
									using(Div(cssClass:"well", style: "text-align: center; padding: 50px"))
									{
										var memberSubAccountFormHttpHandler = new MemberSubAccountForm { FileID = FileID, Referrer = ToReferrer() };
										var url = memberSubAccountFormHttpHandler.ToUrl();
										using(var a = A(url: url, cssClass: "btn btn-primary btn-lg", style: "font-weight: bold"))
											Write(Strings.NewSubAccount);
									}
								}
								else
								{
									using(var table = Table(cssClass:"table table-striped"))
									{
										using(THead())
										{
											using(Th(style: "text-align: center"))
												Img(src: "resources/webalys/_16px/edition-35.png");
											using(Th())
												Write(Strings.Name);
										}
										foreach (var s in CapitalSubaccounts)
										{
											// Key selects the subaccount to edit; the heading
											// button above leaves it out so that a new one is
											// created.
											var memberSubAccountFormHttpHandler = new MemberSubAccountForm { FileID = FileID, Key = s.Key, Referrer = ToReferrer() };
											var url = memberSubAccountFormHttpHandler.ToUrl();
											using (var tr = Tr())
											{
												using (Td(style: "width: 1px"))
													using (A(url: url, cssClass: "btn-xs btn-default btn"))
														Write(Strings.Edit);
												using (Td())
													Write(s.Name);
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
