using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using RennoNo;
using RennoNo.lib;
using RennoNo.model;
using Xunit;

namespace MovieMaker.Tests
{
    public class RennoNoTests
    {
        private static string Md5Lower(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        private static PurchaseResult GetPurchaseResults(PaymentCompletedArgs args)
        {
            // GetPurchaseResults is private and static, so it is reached by reflection; renaming
            // it breaks these tests only at run time.
            MethodInfo method = typeof(PaymentWrapper).GetMethod("GetPurchaseResults", BindingFlags.NonPublic | BindingFlags.Static);
            return (PurchaseResult)method.Invoke(null, new object[] { args });
        }

        [Fact]
        public void Json_ReadsSettingsThroughTheModel()
        {
            JObject root = Json.Parse("{\"ListingInformation\":{\"App\":{\"AgeRating\":12.9,\"Name\":\"Movie\"},"
                + "\"Products\":[{\"ProductId\":\"pro\",\"IsDurable\":false}]},"
                + "\"LicenseInformation\":{\"App\":{\"IsTrial\":false,\"ExpirationDate\":\"2030-05-01T10:00:00+02:00\"}}}");

            JObject listing = Json.Object(root, "ListingInformation");
            JObject app = Json.Object(listing, "App");
            // The cast to uint truncates 12.9 to 12.
            Assert.Equal(12u, (uint)Json.Number(app, "AgeRating", 0.0));
            Assert.Equal("Movie", Json.String(app, "Name", ""));
            // a value of another kind, or none, gives the default
            Assert.Equal("none", Json.String(app, "AgeRating", "none"));
            Assert.Null(Json.Object(root, "Missing"));

            List<JObject> products = Json.Array(listing, "Products");
            Assert.Single(products);
            Assert.Equal("pro", Json.String(products[0], "ProductId", ""));
            Assert.False(Json.Bool(products[0], "IsDurable", true));
            Assert.True(Json.Bool(products[0], "Missing", true));

            JObject license = Json.Object(Json.Object(root, "LicenseInformation"), "App");
            Assert.False(Json.Bool(license, "IsTrial", true));
            // dates stay the server's text, for DateTimeOffset.Parse
            Assert.Equal("2030-05-01T10:00:00+02:00", Json.String(license, "ExpirationDate", ""));

            // a reply that is not JSON (an error page) reads as nothing
            Assert.Null(Json.Parse("<html>Bad Gateway</html>"));
        }

        [Fact]
        public void Json_WritesTheListingQuery()
        {
            var product = new Dictionary<string, object>();
            product.Add("name", "pro");
            product.Add("durable", false);
            var query = new Dictionary<string, object>();
            query.Add("sig", "abc");
            query.Add("is_trial", true);
            query.Add("products", new List<Dictionary<string, object>> { product });

            // The expected text keeps the keys in the order they were added, with booleans written
            // bare as true and false.
            Assert.Equal("{\"sig\":\"abc\",\"is_trial\":true,\"products\":[{\"name\":\"pro\",\"durable\":false}]}", Json.ToString(query));
        }

        [Fact]
        public void PaymentUrl_IsSortedEscapedAndSignedOverRawValues()
        {
            var vm = new MainViewModel2();
            vm.serviceID = "svc1";
            vm.serviceSecret = "s3cret";
            vm.userIdentifier = "id_A B";
            vm.OSName = "winphone";
            vm.OSVersion = "8.1";
            vm.SDKVersion = "1.0.0.0";
            vm.MobileOperator = "";
            vm.CountryCode = "EE";
            vm.AddParameter("test", "no");
            vm.AddParameter("source", "winrouter");
            // A repeated name replaces the earlier value, so only test=ok reaches the URL and the
            // signature.
            vm.AddParameter("test", "ok");

            // Signed text is every name=value pair in name order, unescaped and joined with no
            // separator, then the secret. The URL carries the same pairs escaped, with sig last.
            // An empty operator still adds "mo_operator=", and callback_url and v are added
            // without being set here.
            string signed = "callback_url=http://nativecountry_code=EEmo_operator=os=winphoneos_version=8.1"
                + "sdk_version=1.0.0.0source=winroutertest=okuser_identifier=id_A Bv=win8" + "s3cret";
            Assert.Equal("https://w.paygate.example/api/in-app-payments/windows/1/new/svc1"
                + "?callback_url=http%3A%2F%2Fnative&country_code=EE&mo_operator=&os=winphone&os_version=8.1"
                + "&sdk_version=1.0.0.0&source=winrouter&test=ok&user_identifier=id_A%20B&v=win8&sig=" + Md5Lower(signed), vm.URL);
        }

        [Fact]
        public void ListingSignature_IsMd5OfSortedPairsAndSecret()
        {
            CurrentAppFacade.ServiceSecret = "s3cret";
            var args = new SortedDictionary<string, string>();
            args.Add("osver", "winphone_8.1");
            args.Add("name", "Movie");
            args.Add("guid", "g-1");
            args.Add("user", "u-1");
            args.Add("market", "US");
            args.Add("merchant_api_key", "key");
            args.Add("mo", "");
            args.Add("is_trial", "true");

            // GetSignature is private and static, so it is reached by reflection like
            // GetPurchaseResults.
            MethodInfo method = typeof(ZenbedorBackend).GetMethod("GetSignature", BindingFlags.NonPublic | BindingFlags.Static);
            string sig = (string)method.Invoke(null, new object[] { args });

            // Pairs follow the SortedDictionary's key order, not the order they were added. The
            // empty mo still contributes "mo=".
            Assert.Equal(Md5Lower("guid=g-1is_trial=truemarket=USmerchant_api_key=keymo=name=Movieosver=winphone_8.1user=u-1s3cret"), sig);
        }

        [Fact]
        public void PendingPayment_FromServer_FillsArgsFromItsKeyValueList()
        {
            string json = "{\"public_id\":\"p-1\",\"status\":\"ok\",\"retry\":false,\"retry_after\":5000,\"notify\":["
                + "{\"key\":\"amount\",\"value\":\"1.99\"},{\"key\":\"service_id\",\"value\":\"svc\"},"
                + "{\"key\":\"retry\",\"value\":\"true\"},{\"key\":\"status\",\"value\":\"pending\"},{\"key\":\"unknown\",\"value\":\"x\"}]}";
            PendingPayment2 pending = PendingPayment2.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(json)));

            var args = new PaymentCompletedArgs(pending);

            // retry_after is a number in the JSON but is kept as text.
            Assert.Equal("5000", pending.retry_after);
            Assert.Equal("p-1", args.public_id);
            // the payment's own status wins over the one in its list
            Assert.Equal("ok", args.status);
            Assert.Equal("1.99", args.amount);
            Assert.Equal("svc", args.service_id);
            // Unlike status, retry is taken from the list: its "true" overrides the top-level
            // false. The unknown key is ignored, and product_id stays null because the list lacks
            // it.
            Assert.True(args.retry);
            Assert.Null(args.product_id);
        }

        [Fact]
        public void PageMessage_FillsArgsWithTheCurrentPublicId()
        {
            ZenbedorWebResponse2 response = ResponseParser.deserializeString("{\"method\":\"statusChange\",\"data\":["
                + "{\"key\":\"status\",\"value\":\"ok\"},{\"key\":\"public_id\",\"value\":\"other\"},{\"key\":\"country\",\"value\":\"EE\"}]}");

            var args = PaymentCompletedArgs.FromParams(response.data, "p-2");

            Assert.Equal("statusChange", response.method);
            Assert.Equal("ok", args.status);
            // The public id passed in wins over the one in the message data.
            Assert.Equal("p-2", args.public_id);
            Assert.Equal("EE", args.country);
            // Without a retry entry in the data, retry is false.
            Assert.False(args.retry);
        }

        [Fact]
        public void OkPaymentEnd_IsSucceededWithItsIdAndAmount()
        {
            var id = Guid.NewGuid();
            // The id text comes back as result.TransactionId, parsed as a Guid.
            var args = new PaymentCompletedArgs(id.ToString(), "ok");
            args.amount = "2.50";

            PurchaseResult result = GetPurchaseResults(args);

            Assert.Equal(PurchaseStatus.Succeeded, result.Status);
            Assert.Equal(id, result.TransactionId);
            Assert.Equal("2.50", result.Amount);
        }

        [Fact]
        public void UnpaidPaymentEnd_IsNotPurchasedAndWritesNoLicence()
        {
            // An empty id is accepted when the status is not ok.
            PurchaseResult result = GetPurchaseResults(new PaymentCompletedArgs("", "failed"));

            Assert.Equal(PurchaseStatus.NotPurchased, result.Status);
            // writing a licence would reach the Windows settings store, which throws here
            Assert.Same(result, PaymentWrapper.FinishPurchase("pro", result));
        }
    }
}
