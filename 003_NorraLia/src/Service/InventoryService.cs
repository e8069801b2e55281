/*
 * Talks to the inventory endpoints at ServiceConfig.BaseUrl, sending the consignor's auth token
 * plus the app GUID and version as headers on each request. LoadInventory fetches the items
 * matching an InventorySearchOptions filter. NotifyInventoryPrinted reports which SKUs were
 * printed and how many labels that took. Both wrap their outcome in ServiceResult.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorraLia.Domain;
using System.Web;
using System;

namespace NorraLia.Service
{
    public static class InventoryService {

	private static ExpandoObjectConverter dynamicConverter = new ExpandoObjectConverter();

	public class InventorySearchOptions
	{
		public DateTime? CreatedSince { get; set; }
		public bool NoLabelPrinted { get; set; }

		/// <summary>
		/// Builds "?createdSince=...&amp;noLabelPrinted=True" from whichever filters are set, or an
		/// empty string when none are, so the result can be appended straight to the path.
		/// </summary>
		public string QueryString
		{
			get
			{
				var queryParams = HttpUtility.ParseQueryString(string.Empty);

				// The time is cut to midnight before the conversion to Unix milliseconds, so every
				// timestamp on the same day yields the same filter value.
				if (CreatedSince.HasValue) queryParams["createdSince"] = new DateTimeOffset(CreatedSince.Value.Date).ToUnixTimeMilliseconds().ToString();
				if (NoLabelPrinted) queryParams["noLabelPrinted"] = NoLabelPrinted.ToString();

				return queryParams.Count > 0 ? "?" + queryParams.ToString() : "";
			}
		}
	}

	public static async Task<ServiceResult<bool>> NotifyInventoryPrinted(ConsignorAccount consignorAccount, List<InventoryPrintItem> printItems, bool? printTotalQuantity, String tagType)
	{
		dynamic content = new ExpandoObject();
		List<string> skus = new List<string>();
		int totalLabelsPrinted = 0;

		// A null flag counts as false. With items of Quantity 3 and 2, the total is 5 when the
		// flag is true and 2 otherwise; the SKU list has one entry per item either way.
		bool ptq = printTotalQuantity.HasValue && printTotalQuantity.Value;
		foreach (InventoryPrintItem item in printItems)
		{
			totalLabelsPrinted += ptq ?item.Quantity : 1;
			skus.Add(item.SKU);
		}
		content.printed = skus;
		content.totalLabelsPrinted = totalLabelsPrinted;
		content.tagType = tagType;
		var body = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");

		try
		{
			using (var client = new HttpClient())
			{
				var request = new HttpRequestMessage()
				{
					RequestUri = new System.Uri(ServiceConfig.BaseUrl + "/api/inventory/printed"),
					Method = HttpMethod.Post,
					Headers =
					{
						{"X-Consignor-Auth", consignorAccount.Auth},
						{"X-App-Guid", ServiceConfig.Guid},
						{"X-App-Version", ServiceConfig.Version},
					},
					Content = body
				};
				var result = await client.SendAsync(request);

				// Any status other than 200, including other 2xx codes, is reported as a failure.
				// Exceptions become a failure carrying their message.
				if (result.StatusCode != HttpStatusCode.OK)
				{
					return ServiceResult<bool>.Failure("An unknown error occured");
				}

				return ServiceResult<bool>.Create(true);
			}
		}
		catch (System.Exception ex)
		{
			return ServiceResult<bool>.Failure(ex.Message);
		}
	}

	public static async Task<ServiceResult<List<InventoryPrintItem>>> LoadInventory(ConsignorAccount consignorAccount, InventorySearchOptions inventorySearchOptions)
	{

		using (var client = new HttpClient())
		{
			var inventoryRequestUri = new System.Uri(ServiceConfig.BaseUrl + "/api/inventory"+inventorySearchOptions.QueryString);

			var request = new HttpRequestMessage()
			{
				RequestUri = inventoryRequestUri,
				Method = HttpMethod.Get,
				Headers =
				{
					{"X-Consignor-Auth", consignorAccount.Auth},
					{"X-App-Guid", ServiceConfig.Guid},
					{"X-App-Version", ServiceConfig.Version},
				}
			};
			var result = await client.SendAsync(request);

			if (result.StatusCode == HttpStatusCode.OK)
			{
				var resultContent = await result.Content.ReadAsStringAsync();
				var inventoryList = JsonConvert.DeserializeObject<List<InventoryPrintItem>>(resultContent);
				return ServiceResult<List<InventoryPrintItem>>.Create(inventoryList);
			}
			else
			{
				// The error body is read as a JSON object whose reason.text field supplies the
				// message.
				var resultContent = await result.Content.ReadAsStringAsync();
				dynamic dynResponse = JsonConvert.DeserializeObject<ExpandoObject>(resultContent, dynamicConverter);

				return ServiceResult<List<InventoryPrintItem>>.Failure(string.Format("Error: {0}", dynResponse.reason.text));
			}


		}
	}
}
}
