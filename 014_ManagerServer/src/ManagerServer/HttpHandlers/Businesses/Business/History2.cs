/*
 * Repairs Changes rows that have no Timestamp by copying User and Timestamp from the Commit row
 * whose Key matches the row's commit id. The GET view counts the distinct commit ids still pending
 * and, if there are any, shows a POST button. Each POST handles at most 1000 of those ids in one
 * transaction and redirects back to the same page, so the backlog is worked off one batch per
 * post. The business database is opened by decoding FileID from UTF-8.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Manager;

namespace ManagerServer.HttpHandlers.Businesses.Business;

internal sealed class History2 : BusinessTemplate
{
	internal override string GetTitle()
		=> "History";

	protected override void InnerGet2()
	{
		using (var connection = ApplicationData.SQLiteConnection(Encoding.UTF8.GetString(this.FileID)))
		{
			// This counts distinct commit ids, not rows: one commit with 5 untimestamped rows
			// counts as 1.
			var commits = connection.QueryScalars<Guid>("SELECT DISTINCT \"Commit\" FROM Changes WHERE Timestamp IS NULL");
			if (commits.Any<Guid>())
			{
				using (base.Form(null, null, "POST"))
				{
					using (base.P())
						this.Write("There are " + commits.Count.ToString() + " history entries which can be recovered.");
					this.InputSubmit(null, "btn btn-primary", "font-weight: bold", null, null, "Recover 1000 history entries");
				}
			}
			else
				this.Write("Done. There is nothing to fix anymore.");
		}
	}

	protected override Task InnerPost()
	{
		using (var connection = ApplicationData.SQLiteConnection(Encoding.UTF8.GetString(this.FileID)))
		{
			// Every Commit row is loaded once and keyed by Key, so each id in the batch is looked
			// up in memory.
			var commitsByKey = connection.Table<ApplicationData.Commit>()
				.ToDictionary(x => x.Key);
			// LIMIT 1000 caps each post, so 2500 pending commits need three posts.
			var commits = connection.QueryScalars<Guid>("SELECT DISTINCT \"Commit\" FROM Changes WHERE Timestamp IS NULL LIMIT 1000");
			if (commits.Any<Guid>())
			{
				connection.BeginTransaction();
				foreach (var commit in commits)
				{
					// Ids with no matching Commit row are left unchanged.
					if (commitsByKey.ContainsKey(commit))
						connection.Execute("UPDATE Changes SET User = ?, Timestamp = ? WHERE \"Commit\" = ?", commitsByKey[commit].User, commitsByKey[commit].Timestamp, commit);
				}
				connection.Commit();
				this.Response.Redirect(new History2() { FileID = this.FileID }.ToUrl());
			}
			base.Response.Redirect(new History2() { FileID = this.FileID }.ToUrl());
		}
		return Task.CompletedTask;
	}
}
