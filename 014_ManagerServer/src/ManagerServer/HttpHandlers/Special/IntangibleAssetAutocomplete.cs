/*
 * Feeds an autocomplete control with JSON pages of ten intangible assets as id/text pairs plus a
 * more flag. It collects the keys of control accounts of type IntangibleAssets and lists
 * non-default assets sorted by display text. It then narrows the list by control account when
 * FilterBy is set, and by search term through Normalization.Search.
 */
using ManagerServer.Extensions;
using Manager.Model;
using Manager.Model.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ManagerServer.HttpHandlers.Special
{
	internal sealed class IntangibleAssetAutocomplete : HtmlResource
	{
		public string Term;
		/// <summary>
		/// Page is 1-based. Page 0 or below gives a negative skip, which Skip treats as zero, so it
		/// returns the first page.
		/// </summary>
		public int Page;
		public Guid? FilterBy;

		public IntangibleAssetAutocomplete()
		{
		}

		public override void Get()
		{
			this.Response.ContentType = "text/json";
			// These account keys are passed to GetControlAccount so that each asset is resolved
			// against the intangible-asset control accounts only.
			HashSet<Guid> guids = new HashSet<Guid>(
				from x in this.Objects.Get(FileID.Value).OfType<BalanceSheetAccount>()
				where (x.ControlAccount ? x.ControlAccountType == ControlAccountType.IntangibleAssets : false)
				select x.Key);
			IntangibleAsset[] intangibleAssets = (
				from x in this.Objects.Get(FileID.Value).OfType<IntangibleAsset>().Where(o => !o.IsFormDefault())
				orderby x.ToString()
				select x).ToArray<IntangibleAsset>();
			if (this.FilterBy.HasValue)
			{
				intangibleAssets = (
					from x in intangibleAssets
					where x.GetControlAccount(guids) == this.FilterBy.Value
					select x).ToArray<IntangibleAsset>();
			}
			if (!string.IsNullOrWhiteSpace(this.Term))
			{
				intangibleAssets = (
					from x in intangibleAssets
					where Normalization.Search(x.ToString(), this.Term)
					select x).ToArray<IntangibleAsset>();
			}
			// Skips (Page - 1) * 10 items, e.g. page 3 starts at the 21st match.
			intangibleAssets = (
				from x in intangibleAssets.Skip<IntangibleAsset>((this.Page - 1) * 10)
				select x).ToArray<IntangibleAsset>();
			// more is true whenever ten or more assets remain after the skip, including exactly
			// ten; results takes at most ten of them.
			this.WriteJson(new
			{
				more = intangibleAssets.Length >= 10,
				results = (
					from x in intangibleAssets.Take<IntangibleAsset>(10)
					select new { id = x.Key.ToString(), text = x.ToString() }).ToArray()
			});
		}
	}
}
