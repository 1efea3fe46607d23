using Ralrevia.IAPTools;
using System;

namespace MovieMaker.Pages
{
    /// <summary>
    /// The ambient music track library (product TrackLibrary).
    /// </summary>
    public sealed partial class TrackLibraryPage : TrackLibraryBasePage
    {
        public TrackLibraryPage()
        {
            try
            {
                this.InitializeComponent();

                Library = IAPHelper.ProductId.TrackLibrary;
                // Player takes the MediaElement found by name in InitializeComponent; moving this
                // earlier would assign null.
                Player = mediaPlayer;
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, ".ctor");
            }
        }
    }
}
