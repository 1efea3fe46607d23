using System;
using Xunit;

namespace MovieMaker.Tests
{
    public class LumiaFilterTests
    {
        [Fact]
        public void CreateFilter_GivesAFilterForEveryFilterTheAppOffers()
        {
            foreach (LumiaFilters item in Enum.GetValues(typeof(LumiaFilters)))
            {
                // None is the only value allowed to produce no filter; every other name must
                // create one.
                if (item != LumiaFilters.None)
                    Assert.NotNull(LumiaFilter.CreateFilter(item.ToString()));
            }
        }
    }
}
