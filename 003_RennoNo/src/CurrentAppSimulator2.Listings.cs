/*
 * Serves store listing queries from the shared mListingInformation registry on a background task.
 * The unfiltered call hands back that registry object itself. The keyword and product-id calls
 * build a fresh ListingRegistry that repeats the app-level fields and holds only the matching
 * products, each wrapped in a new ProductListing2 made from the stored one. AnyOf supplies the
 * string-equality test that both filters use.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Popups;

namespace RennoNo
{
    public static partial class CurrentAppSimulator2
    {
        public static IAsyncOperation<ListingRegistry> LoadListingInformationAsync()
        {
            return Task.Run(() =>
            {
                // This returns the shared instance, not a snapshot, so a later
                // ReloadSimulatorAsync, which edits this object in place, shows through to earlier
                // callers.
                return mListingInformation;
            }).AsAsyncOperation();
        }

        /// <summary>
        /// Compares with exact, case-sensitive string equality; an empty matches sequence yields
        /// false.
        /// </summary>
        internal static bool AnyOf(IEnumerable<String> matches, String value)
        {
            foreach (var match in matches)
            {
                if (match == value)
                    return true;
            }
            return false;
        }

        public static IAsyncOperation<ListingRegistry> LoadListingInformationByKeywordsAsync(IEnumerable<String> keywords)
        {
            return Task.Run<ListingRegistry>(() =>
            {
                ListingRegistry listingInfo = new ListingRegistry();
                listingInfo.AgeRating = mListingInformation.AgeRating;
                listingInfo.CurrentMarket = mListingInformation.CurrentMarket;
                listingInfo.Description = mListingInformation.Description;
                listingInfo.FormattedPrice = mListingInformation.FormattedPrice;
                listingInfo.Name = mListingInformation.Name;

                foreach (var element in mListingInformation.ProductListings)
                {
                    var key = element.Key;
                    IEnumerable<String> productKeywords = element.Value.Keywords;
                    // A product is kept when any requested keyword equals any of its own keywords;
                    // for example, a request of ["a","b"] against product keywords ["b","c"]
                    // misses on "a", hits on "b" and adds the product once.
                    foreach (String value in keywords)
                    {
                        if (AnyOf(productKeywords, value))
                        {
                            listingInfo.Products.Add(key, new ProductListing2(element.Value));
                            // Stopping after the first hit keeps the same key from being added
                            // twice.
                            break;
                        }
                    }
                }

                return listingInfo;
            }).AsAsyncOperation();
        }

        public static IAsyncOperation<ListingRegistry> LoadListingInformationByProductIdsAsync(IEnumerable<String> productIds)
        {
            return Task.Run<ListingRegistry>(() =>
            {
                ListingRegistry listingInfo = new ListingRegistry();
                listingInfo.AgeRating = mListingInformation.AgeRating;
                listingInfo.CurrentMarket = mListingInformation.CurrentMarket;
                listingInfo.Description = mListingInformation.Description;
                listingInfo.FormattedPrice = mListingInformation.FormattedPrice;
                listingInfo.Name = mListingInformation.Name;

                foreach (var element in mListingInformation.ProductListings)
                {
                    var key = element.Key;
                    if (AnyOf(productIds, key))
                    {
                        listingInfo.Products.Add(key, new ProductListing2(element.Value));
                    }
                }


                return listingInfo;
            }).AsAsyncOperation();
        }
    }
}
