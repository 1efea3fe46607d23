using System.Collections.Generic;
using MovieMaker.Common;
using Windows.Foundation.Collections;
using Xunit;

namespace MovieMaker.Tests
{
    public class AppStartTests
    {
        [Fact]
        public void DefaultViewModel_TellsBindingsOfEachAddChangeAndRemove()
        {
            var viewModel = new ObservableDictionary();
            var changes = new List<(CollectionChange, string)>();
            viewModel.MapChanged += (s, e) => changes.Add((e.CollectionChange, e.Key));

            viewModel["media"] = "first";
            // Assigning to a key that already exists reports ItemChanged, not a second
            // ItemInserted.
            viewModel["media"] = "second";
            viewModel.Remove("media");
            // Removing an absent key raises no MapChanged, so only three changes are expected.
            viewModel.Remove("missing");

            Assert.Equal(new[] { (CollectionChange.ItemInserted, "media"), (CollectionChange.ItemChanged, "media"), (CollectionChange.ItemRemoved, "media") }, changes);
            Assert.False(viewModel.ContainsKey("media"));
        }
    }
}
