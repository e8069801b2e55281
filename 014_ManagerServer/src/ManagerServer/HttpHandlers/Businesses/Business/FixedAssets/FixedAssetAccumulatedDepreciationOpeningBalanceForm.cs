/*
 * Update-only form for a fixed asset that shows one right-aligned input for the opening balance of
 * accumulated depreciation.
 */
using ManagerServer.Globalization;
using System;

namespace ManagerServer.HttpHandlers.Businesses.Business.FixedAssets
{
	sealed class FixedAssetAccumulatedDepreciationOpeningBalanceForm : Form<Manager.Model.FixedAsset>
	{
		public Guid? Type;

		protected override string Text
		{
			get { return "Fixed Asset"; }
		}

		protected override bool IsUpdateOnly
		{
			get { return true; }
		}

		protected override void InnerGet()
		{
			using (this.Div(className: "form-group"))
			{
				using (this.Label())
					this.Write(Strings.Opening_balance);
				using (this.Div(className: "controls", style: "white-space: nowrap"))
				{
					const string style = "width: 100px; margin-bottom: 0px; text-align: right; display: inline";
					// The last argument binds the input's value to
					// OpeningBalanceForAccumulatedDepreciation. Text sets the form's title.
					this.InputText(null, "form-control input-sm", null, style, null, null, false, null, "value: OpeningBalanceForAccumulatedDepreciation");
				}
			}
		}
	}
}
