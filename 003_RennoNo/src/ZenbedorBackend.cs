/*
 * Sends the app's product list and license state to a payment service as signed JSON and applies
 * the service's reply. UpdateListing posts the body built by ToJson and passes the response text
 * to UpdateFromJson. ToJson signs its fields through GetSignature, which joins the sorted
 * key=value pairs, appends the service secret and takes a lowercase MD5 hex digest. UpdateFromJson
 * changes only products already in the listing, updating their price, kind and service id and
 * creating or updating their licenses.
 */
using RennoNo.lib;
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoNo
{
    static class ZenbedorBackend
    {
		/// <summary>
		/// Sends the list of products built at client side to the server and
		/// updates products and licenses from its reply
		/// </summary>
		public static async Task UpdateListing(ListingRegistry list, LicenseRegistry lic)
		{
			HTTPRequest request = new HTTPRequest(string.Format("https://payments.example/merchants/{0}/products/match", CurrentAppFacade.APIKey));
			request.ContentType = "application/json";
			request.Method = "POST";

			//Make first server request that builds our inventory
			using (StreamWriter writer = new StreamWriter(await request.GetRequestStreamAsync()))
			{
				writer.Write(ToJson(list, lic));
				writer.Flush();
			}

			try //If offline - just do nothing
			{
				// A WebException while getting the response is swallowed and leaves both
				// registries as they were.
				WebResponse response = await request.GetResponseAsync();

				using (Stream responseStream = response.GetResponseStream())
				{
					string json = new StreamReader(responseStream).ReadToEnd();
					UpdateFromJson(json, list, lic);
				}
			}
			catch (WebException)
			{
			}
		}

		/// <summary>
		/// For example, {"a":"1","b":"2"} becomes "a=1b=2" followed by the secret, then hashed; the
		/// order comes from the SortedDictionary.
		/// </summary>
		static string GetSignature(SortedDictionary<string, string> args)
		{
			StringBuilder sb = new StringBuilder();
			foreach (var kvp in args)
			{
				sb.Append(kvp.Key).Append('=').Append(kvp.Value);
			}
			sb.Append(CurrentAppFacade.ServiceSecret);
			return MD5Core.GetHashString(sb.ToString()).ToLower();
		}

		static String ToJson(ListingRegistry list, LicenseRegistry lic)
		{
			var appGuid = CurrentAppFacade.AppId.ToString();
			var usrGuid = DeviceInfo2.UserId;
			var mo = DeviceInfo2.MobileOperator;
			var os = DeviceInfo2.OSName + "_" + DeviceInfo2.OSVersion;

			var signDict = new SortedDictionary<string, string>();
			signDict.Add("name", list.Name);
			signDict.Add("guid", appGuid);
			signDict.Add("user", usrGuid);
			signDict.Add("market", list.CurrentMarket);
			signDict.Add("merchant_api_key", CurrentAppFacade.APIKey);
			signDict.Add("mo", mo);
			signDict.Add("osver", os);
			// is_trial is signed only when the app is in trial, yet it is always sent in the body
			// as a boolean.
			if (lic.IsTrial)
			{
				signDict.Add("is_trial", "true");
			}

			var query = new Dictionary<string, object>();
			query.Add("sig", GetSignature(signDict));		
			query.Add("name", list.Name);			
			query.Add("guid", appGuid);
			query.Add("user", usrGuid);
			query.Add("market", list.CurrentMarket);
			query.Add("mo", mo);
			query.Add("osver", os);
			query.Add("is_trial", lic.IsTrial);			
			
			var l = new List<Dictionary<String, object>>();

			foreach (var kvp in list.Products)
			{
				var product = kvp.Value;
				var obj = new Dictionary<String, object>();
				obj.Add("name", product.ProductId);
				obj.Add("price", product.FormattedPrice);                
                obj.Add("durable", product.ProductType==ProductKind.Durable ? true : false);
                var license = lic.GetLicense(product.ProductId);
				obj.Add("owned", license != null ? license.IsActive : false);
                // expires is sent only for a license with a finite expiration; MaxValue means no
                // expiry.
                if(license!=null && license.ExpirationDate != DateTimeOffset.MaxValue)
                {
                    obj.Add("expires", license.ExpirationDate.ToString());
                }
				l.Add(obj);
			}
			query.Add("products", l);
			return Json.ToString(query);
		}

		static void UpdateFromJson(String json, ListingRegistry lis, LicenseRegistry lic)
		{
			// An empty reply changes nothing.
			if (json.Length == 0)
				return;
			
			var obj = Json.Parse(json);
			if (obj != null)
			{
				var now = DateTimeOffset.Now;
				// A missing is_trial defaults to true and leaves IsTrial alone; only an explicit
				// false clears it, and nothing here sets it back to true.
				if (!Json.Bool(obj, "is_trial", true))
				{
					lic.IsTrial = false;
				}
				var products = Json.Array(obj, "products");
				if (products != null)
				{
					foreach (var lo in products)
					{
						var pid = Json.String(lo, "product_id");
						// Entries without a product_id are skipped, and ids unknown to the listing
						// are ignored below.
						if (pid.Length == 0)
							continue;
						var prd = lis.GetProduct(pid);
						if (prd != null)
						{
							// A missing service_id overwrites the old value with an empty string,
							// unlike price and durable, which keep their old values.
							prd.ServiceId = Json.String(lo, "service_id");
							prd.FormattedPrice = Json.String(lo, "price", prd.FormattedPrice);
							prd.ProductType = Json.Bool(lo, "durable", prd.ProductType == ProductKind.Durable) ? ProductKind.Durable : ProductKind.Consumable;

							var license = lic.GetLicense(pid);
							bool owned = Json.Bool(lo, "owned", false);
							var expTxt = Json.String(lo, "expires", "");
							// A missing expires means no expiry; text that DateTimeOffset.Parse
							// cannot read throws.
							var expires = expTxt.Length > 0 ? DateTimeOffset.Parse(expTxt) : DateTimeOffset.MaxValue;
							// A new license is created only for an owned product; an unowned
							// product without a license is left without one.
							if (license == null && owned != false)
							{
								license = new ProductLicenseInfo();
                                lic.Licenses.Add(pid, license);
                                license.ProductId = pid;
                                license.IsActive = true;
                                license.IsConsumable = prd.ProductType == ProductKind.Consumable;
                                license.ExpirationDate = expires;
                                // A past expiration makes the license inactive even when the
                                // server reports it as owned.
                                if (license.ExpirationDate < now) { license.IsActive = false; }
							}
							else if (license != null)
							{
								// For an existing license, owned false from the server deactivates
								// it.
								license.IsActive = owned;
								license.ExpirationDate = expires;
                                if (license.ExpirationDate < now) { license.IsActive = false; }
							}
						}
					}
				}
			}
		}
	}
}
