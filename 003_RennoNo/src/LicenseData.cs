/*
 * Derives a device GUID from the platform's package-specific hardware token and builds XML receipt
 * strings for the app and its products. It also turns such a receipt back into a PurchaseResult
 * and keeps product licenses in a settings store. Receipt holds one AppReceipt and any number of
 * ProductReceipts; its ToString writes its own attributes through WriteAttr and then lets each
 * child append one line. LicenseStorage mirrors the settings store in a dictionary keyed by
 * product id, with each value a semicolon-separated record. Save and Remove call LoadAll when the
 * dictionary is still null, which also creates the store instance they then use directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Windows.Storage.Streams;
using Windows.System.Profile;
using System.Xml.Linq;

namespace RennoNo
{
    class LicenseData
    {
        static internal Guid GetDeviceGuid()
        {
            // The token is a byte buffer of arbitrary length, read sequentially through the
            // DataReader.
            IBuffer id = HardwareIdentification.GetPackageSpecificToken(null).Id;
            var reader = DataReader.FromBuffer(id);

            byte[] data = new byte[16]; //guid content
            byte[] bufferdata = new byte[id.Length]; //arbitrary long
            bool[] visited = new bool[10]; //10 known nibbles
            int written = 0;

            // Walks the buffer in 4-byte records: the first byte indexes visited, the second is
            // skipped, and the last two are copied. The loop stops at the end of the buffer or
            // once 16 bytes, that is 8 accepted records, are collected; any bytes not filled stay
            // zero.
            for (int i = 0; (i < bufferdata.Length) && (written < 16); i += 4)
            {
                int v = reader.ReadByte();
                reader.ReadByte();

                // A kind already seen, or kind 9, is skipped by reading its two remaining bytes,
                // so the reader stays on a record boundary. For example, with kinds 1, 2, 1 the
                // third record adds nothing.
                if (visited[v] || (v == 9))
                {
                    //We use byte 9 for padding
                    reader.ReadInt16();
                    continue;
                }
                
                data[written++] = reader.ReadByte();
                data[written++] = reader.ReadByte();

                visited[v] = true;
            }

            // The Guid(byte[]) constructor needs exactly 16 bytes, which data always has.
            return new Guid(data);
        }

        /// <summary>
        /// Writes id="value" followed by a space and returns sb, so callers can close the tag with
        /// AppendLine.
        /// </summary>
        static StringBuilder WriteAttr(StringBuilder sb, string id, string value)
        {
            return sb.Append(id).Append("=\"").Append(value).Append("\" ");
        }

        class Receipt
        {
            public String Version = "1.0";            
            public DateTime ReceiptDate;
            public String CertificateId;            
            public Guid ReceiptDeviceId;
            public String DigestValue = "";
            public String SignatureValue = "";
            public AppReceipt AppReceipt;
            public List<ProductReceipt> ProductReceipts = new List<ProductReceipt>();

            /// <summary>
            /// Each new receipt reads the device GUID again from the hardware token and stamps the
            /// current local time.
            /// </summary>
            public Receipt(Guid appGuid)
            {
                this.ReceiptDate = DateTime.Now;
                this.CertificateId = "";                
                this.ReceiptDeviceId = LicenseData.GetDeviceGuid();
                this.AppReceipt = new AppReceipt(appGuid);
            }

            public override string ToString()
            {                
                var sb = new StringBuilder();
                sb.Append("<Receipt ");
                WriteAttr(sb, "Version", Version);
                // DateTime.ToString uses the current culture, and ResultFromReceipt reads the
                // value back with DateTime.TryParse under the same culture.
                WriteAttr(sb, "ReceiptDate", ReceiptDate.ToString());
                WriteAttr(sb, "CertificateId", CertificateId);
                WriteAttr(sb, "ReceiptDeviceId", ReceiptDeviceId.ToString()).AppendLine(">");
                // Children are written after the root tag's closing '>', each on its own
                // tab-indented line, before the closing </Receipt>.
                AppReceipt.Append(sb);
                foreach (var productRcpt in ProductReceipts)
                {
                    productRcpt.Append(sb);
                }
                sb.AppendLine("</Receipt>");
                return sb.ToString();
            }
        }

        class AppReceipt
        {
            public String Id;
            public String AppId;
            public DateTime PurchaseDate;
            public String LicenseType;

            public AppReceipt(Guid appGuid)
            {
                Id = appGuid.ToString();
                AppId = "";
                // new DateTime() equals DateTime.MinValue.
                PurchaseDate = new DateTime();  
                LicenseType = "Full";
            }

            public void Append(StringBuilder sb)
            {
                sb.Append("\t<AppReceipt ");
                WriteAttr(sb, "Id", Id);
                WriteAttr(sb, "AppId", AppId);
                WriteAttr(sb, "PurchaseDate", PurchaseDate.ToString());
                WriteAttr(sb, "LicenseType", LicenseType).AppendLine("/>");
            }
        }

        class ProductReceipt
        {
            public String Id;
            public String ProductId;
            public DateTime PurchaseDate;
            public DateTime ExpirationDate;
            public String ProductType;
            public String AppId;

            public ProductReceipt(ProductLicenseInfo license)
            {
                Id = license.TransactionId.ToString();
                ProductId = license.ProductId;
                // Because of MinValue here, a receipt made from a stored license gives
                // NotPurchased in ResultFromReceipt: the parsed date equals MinValue, so the
                // status is never raised.
                PurchaseDate = DateTime.MinValue; //It doesn't matter
                ExpirationDate = license.ExpirationDate.DateTime;
                this.ProductType = (license.IsConsumable ? "Consumable" : "Durable");
                this.AppId = CurrentAppFacade.AppId.ToString();
            }

            public ProductReceipt(ProductListing2 product, ProductLicenseInfo license, PurchaseResult results)
            {
                // Id carries the transaction GUID, which ResultFromReceipt reads back as
                // TransactionId.
                Id = results.TransactionId.ToString();
                ProductId = product.ProductId;
                PurchaseDate = DateTime.Now;
                // With no license, the expiration is written as DateTime.MaxValue.
                ExpirationDate = license != null ? license.ExpirationDate.DateTime : DateTime.MaxValue;
                this.ProductType = (product.IsConsumable ? "Consumable" : "Durable");
                this.AppId = CurrentAppFacade.AppId.ToString();
            }

            public void Append(StringBuilder sb)
            {
                sb.Append("\t<ProductReceipt ");
                WriteAttr(sb, "Id", Id);
                WriteAttr(sb, "ProductId", ProductId);
                WriteAttr(sb, "PurchaseDate", PurchaseDate.ToString());
                WriteAttr(sb, "ExpirationDate", ExpirationDate.ToString());
                WriteAttr(sb, "ProductType", ProductType);
                WriteAttr(sb, "AppId", AppId).AppendLine("/>");
            }
        }

        /// <summary>
        /// Starts from NotPurchased with empty Amount and OfferId and keeps the receipt text in
        /// ReceiptXml; a null or empty receipt returns at once with those values.
        /// </summary>
        static internal PurchaseResult ResultFromReceipt(string receipt)
        {
            var res = new PurchaseResult();
            res.Amount = "";
            res.OfferId = "";
            res.ReceiptXml = receipt;
            res.Status = PurchaseStatus.NotPurchased;

            if (String.IsNullOrEmpty(receipt))
            {
                return res;
            }

            XmlReader reader = XmlReader.Create(new System.IO.StringReader(receipt));
            // Only the first ProductReceipt element is read; any others are ignored.
            if (reader.ReadToDescendant("ProductReceipt"))
            {
                String productId = reader.GetAttribute("Id");
                String purchaseDate = reader.GetAttribute("PurchaseDate");
                var consumable = reader.GetAttribute("ProductType") == "Consumable";
                DateTime outValue;

                // Only a real purchase date, neither MinValue nor MaxValue, counts as bought.
                // Consumables then become NotFulfilled, meaning they still await fulfilment, and
                // durables become Fulfilled.
                if(DateTime.TryParse(purchaseDate, out outValue) && outValue != DateTime.MinValue && outValue != DateTime.MaxValue)
                {
                    res.Status = (consumable ? PurchaseStatus.NotFulfilled : PurchaseStatus.Fulfilled);
                }
                // Throws if the Id attribute is missing or is not a GUID.
                res.TransactionId = new Guid(productId);
            }
            else
            {
                // With no ProductReceipt element, the result is NotFulfilled and gets a freshly
                // generated TransactionId.
                res.Status = PurchaseStatus.NotFulfilled;
                res.TransactionId = Guid.NewGuid();
            }
            return res;
        }

        static internal String ReceiptFromResult(Guid appGuid, ProductListing2 product, ProductLicenseInfo license, PurchaseResult results)
        {
            String result = results.ReceiptXml;
            // An existing receipt is returned unchanged. A receipt is built only for Fulfilled or
            // NotFulfilled results; for any other status, the empty or null ReceiptXml is returned
            // as it is.
            if (String.IsNullOrEmpty(results.ReceiptXml))
            {
                switch(results.Status)
                {
                    case PurchaseStatus.Fulfilled:
                    case PurchaseStatus.NotFulfilled:
                        {
                            var rep = new Receipt(appGuid);
                            rep.ProductReceipts.Add(new ProductReceipt(product, license, results));
                            result = rep.ToString();
                        }
                        break;
                    default:
                        break;
                }
            }
            return result;
        }

        static internal String ReceiptFromLicense(Guid appGuid, ProductLicenseInfo license)
        {            
            var rep = new Receipt(appGuid);
            rep.ProductReceipts.Add(new ProductReceipt(license));
            return rep.ToString();
        }

        static internal string GetAppReceipt(Guid appGuid, LicenseRegistry licenseInfo)
        {
            var rep = new Receipt(appGuid);
            // Adds one ProductReceipt for every license in the registry, each with PurchaseDate
            // MinValue.
            foreach(var pl in licenseInfo.ProductLicenses.Values)
            {
                rep.ProductReceipts.Add(new ProductReceipt(pl));
            }
            return rep.ToString();
        }

        static internal PurchaseResult CancelledResult(string pid)
        {
            PurchaseResult results = new PurchaseResult();
            // The remaining fields keep the defaults of a new PurchaseResult.
            results.Status = PurchaseStatus.NotPurchased;
            return results;
        }

        /// <summary>
        /// Returns true as soon as any listed product has a ServiceId equal to the given id; a null
        /// listing gives false.
        /// </summary>
        static internal bool IsZenbedorService(ListingRegistry listing, String zenbedor_public_id)
        {
            if (listing != null)
            {
                foreach (var kvp in listing.Products)
                {
                    if (kvp.Value.ServiceId == zenbedor_public_id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    static class LicenseStorage
    {
        /// <summary>
        /// Null until the first LoadAll; after that it holds the same license objects that
        /// LoadAll(LicenseRegistry) passes on to the registry.
        /// </summary>
        static Dictionary<String, ProductLicenseInfo> mLicenses;
        static lib.CrossPlatformSettings mInstance = null;

        static lib.CrossPlatformSettings Singleton
        {
            // The store is created once, on first access, with the fixed identifier string.
            get { return mInstance != null ? mInstance : mInstance = new lib.CrossPlatformSettings("1e3a5fe69cdc473b"); }
        }

        public static void Clear()
        {
            Singleton.Clear();
            // If LoadAll has already run, the cache stays non-null but empty, so later calls do
            // not reload it.
            mLicenses?.Clear();
        }

        public static void LoadAll()
        {
            if (mLicenses == null)
            {
                mLicenses = new Dictionary<string, ProductLicenseInfo>();
            }
            else
            {
                mLicenses.Clear();
            }

            var chars = new char[] { ';' };
            foreach (var kvp in Singleton.Values)
            {
                var ProductId = kvp.Key;
                // Each record is "expiration;IsActive;IsConsumable;TransactionId;OfferId;Amount",
                // as written by Save. The limit of 6 keeps any ';' inside the last field, so
                // "...;offer;1;99" gives Amount "1;99".
                var props = kvp.Value.Split(chars, 6);
                var license = new ProductLicenseInfo(
                    ProductId, //product_id
                    DateTimeOffset.Parse(props[0]), 	//expiration
                    props[1] == true.ToString(),   //IsActive
                    props[2] == true.ToString() //IsConsumable
                );
                // Any expiration on or after 1 Jan 9000 becomes DateTimeOffset.MaxValue, which
                // ToJson treats as never expiring and leaves out of "expires".
                if (license.ExpirationDate.Ticks >= new DateTime(9000, 1, 1).Ticks) //1.1.9000 00:00:00
                {
                    license.ExpirationDate = DateTimeOffset.MaxValue;
                }
                license.TransactionId = new Guid(props[3]);
                license.OfferId = props[4];
                license.Amount = props[5];
                mLicenses.Add(ProductId, license);
            }
        }

        public static void LoadAll(LicenseRegistry licenseInfo)
        {
            // Loads from the store only if the cache was never filled.
            if (mLicenses == null) LoadAll();

            var now = DateTimeOffset.Now;

            //Move stored licenses to licenseInfo
            foreach(var kvp in mLicenses)
            {
                var ProductId = kvp.Key;
                var license = kvp.Value;
                // Expired licenses are marked inactive on the shared cached objects themselves,
                // not on copies.
                if(now > license.ExpirationDate)
                {
                    license.IsActive = false;
                }
                // A stored license replaces any registry entry with the same product id.
                if(licenseInfo.Licenses.ContainsKey(ProductId))
                {
                    licenseInfo.Licenses[ProductId] = license;
                }else
                {
                    licenseInfo.Licenses.Add(ProductId, license);
                }
            }
        }

        public static void Save(ProductLicenseInfo li)
        {
            if (mLicenses == null)
            {
                LoadAll();
            }
                        
            // Values are formatted with the current culture, and LoadAll parses them back with
            // DateTimeOffset.Parse, so both need the same culture.
            var sb = string.Format("{0};{1};{2};{3};{4};{5}", li.ExpirationDate, li.IsActive, li.IsConsumable, li.TransactionId, li.OfferId, li.Amount);
            var key = li.ProductId;
            // Both the cache and the store are updated, keeping them in step.
            if (mLicenses.ContainsKey(key))
            {
                mLicenses[key] = li;
                mInstance[key] = sb;
            }
            else
            {
                mLicenses.Add(key, li);
                mInstance.Set(key, sb);
            }
        }

        public static void Remove(string productId)
        {
            //Load all values
            if (mLicenses == null)
            {
                LoadAll();
            }

            //Remove given license
            mLicenses.Remove(productId);
            // Removing an id that is not in the cache is no error for the dictionary.
            mInstance.Remove(productId);
        }
    }
}
