/*
 * Serves a five-part product key form and checks it on submission. Get shows blank fields. Post
 * rejects editions other than Server by redirecting to the default page. Otherwise it compares
 * each submitted part, in order, with a fixed array. On the first mismatch it re-renders the form
 * with the user's values and an error. When every part matches, it stores a License record under
 * Guid.Empty and redirects to the success page.
 */
using HttpFramework;
using Manager;
using Manager.Model;
using System;

namespace ManagerServer.HttpHandlers.About
{
	internal sealed class ProductKey : HtmlResource
	{
		public ProductKey()
		{
		}

		public override void Get()
		{
			// A new FormData has every value null, and a null int? formats as an empty string, so
			// all five inputs start blank.
			this.Get(new ProductKey.FormData(), false);
		}

		/// <summary>
		/// Post calls this with the parsed submission and error set to true, so the user's entries
		/// are echoed back under the red message.
		/// </summary>
		private void Get(ProductKey.FormData form, bool error)
		{
			using (new Template(this, "Product Key"))
			{
				using (this.Div(null, null, "padding: 50px; background-color: #fff; max-width: 800px; text-align: center; margin: 0 auto; box-shadow: 0 1px 4px rgba(0, 0, 0, 0.067); border: 1px solid #ccc", null, null))
				{
					using (this.H4(null, null, "margin-top: 0px; font-size: 32px; font-weight: bold", null))
					{
						this.Write("Product Key");
					}
					this.Br();
					using (this.Form(null, null, "POST", null, null, null, "form-inline", null, null, null))
					{
						this.InputText(null, "form-control", 4, "text-align: center; width: 80px", "Value1", form.Value1.ToString(), false, "XXXX", null, null, false, null, null, null, null, null);
						this.Write(" - ");
						this.InputText(null, "form-control", 4, "text-align: center; width: 80px", "Value2", form.Value2.ToString(), false, "XXXX", null, null, false, null, null, null, null, null);
						this.Write(" - ");
						this.InputText(null, "form-control", 4, "text-align: center; width: 80px", "Value3", form.Value3.ToString(), false, "XXXX", null, null, false, null, null, null, null, null);
						this.Write(" - ");
						this.InputText(null, "form-control", 4, "text-align: center; width: 80px", "Value4", form.Value4.ToString(), false, "XXXX", null, null, false, null, null, null, null, null);
						this.Write(" - ");
						this.InputText(null, "form-control", 4, "text-align: center; width: 80px", "Value5", form.Value5.ToString(), false, "XXXX", null, null, false, null, null, null, null, null);
						this.Br();
						this.Br();
						this.InputSubmit(null, "btn btn-primary", "font-weight: bold", null, null, "Continue", null, null, null);
						if (error)
						{
							this.Br();
							this.Br();
							using (this.Div(null, null, "color: red; font-weight: bold", null, null))
							{
								this.Write("Product key is not valid. Please try again.");
							}
						}
					}
				}
			}
		}

		public override void Post()
		{
			if (((HttpApplication)this.Application).Edition != Edition.Server)
			{
				this.Response.Redirect(new Default().ToUrl());
				return;
			}
			// The input names Value1 to Value5 written by Get match the FormData field names.
			ProductKey.FormData formData = HttpFramework.Serialization.Parse<ProductKey.FormData>(this.Request.Form);
			int[] numArray = new int[] { 1111, 2222, 3333, 4444, 5555 };
			int num = numArray[0];
			int? nullable = formData.Value1;
			// The test is true when the value differs or is missing. The HasValue check stops a
			// null, whose GetValueOrDefault is 0, from matching a 0 in the array.
			if ((num != nullable.GetValueOrDefault() ? true : !nullable.HasValue))
			{
				// Checking stops at the first failing part; later parts are not compared.
				this.Get(formData, true);
				return;
			}
			int num1 = numArray[1];
			nullable = formData.Value2;
			if ((num1 != nullable.GetValueOrDefault() ? true : !nullable.HasValue))
			{
				this.Get(formData, true);
				return;
			}
			int num2 = numArray[2];
			nullable = formData.Value3;
			if ((num2 != nullable.GetValueOrDefault() ? true : !nullable.HasValue))
			{
				this.Get(formData, true);
				return;
			}
			int num3 = numArray[3];
			nullable = formData.Value4;
			if ((num3 != nullable.GetValueOrDefault() ? true : !nullable.HasValue))
			{
				this.Get(formData, true);
				return;
			}
			int num4 = numArray[4];
			nullable = formData.Value5;
			if ((num4 != nullable.GetValueOrDefault() ? true : !nullable.HasValue))
			{
				this.Get(formData, true);
				return;
			}
			// The license is stored under Guid.Empty rather than under a FileID.
			ApplicationData objects = this.Objects;
			Guid empty = Guid.Empty;
			License license = new License();
			license.Key = Manager.Serialization.License;
			objects.Put(empty, license);
			this.Response.Redirect(new ProductKeySuccess().ToUrl());
		}

		/// <summary>
		/// The fields are nullable so that an absent part is distinguishable from 0.
		/// </summary>
		public sealed class FormData
		{
			public int? Value1;
			public int? Value2;
			public int? Value3;
			public int? Value4;
			public int? Value5;

			public FormData()
			{
			}
		}
	}
}
