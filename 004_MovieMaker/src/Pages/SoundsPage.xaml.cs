using Ralrevia.IAPTools;
using System;

namespace MovieMaker.Pages
{
    /// <summary>
    /// The library of short sounds (product AudioSoundLibrary).
    /// </summary>
    public sealed partial class SoundsPage : TrackLibraryBasePage
    {
        public SoundsPage()
        {
            try
            {
                this.InitializeComponent();

                Library = IAPHelper.ProductId.AudioSoundLibrary;
                Player = mediaPlayer;
            }
            catch (Exception e)
            {
                // Errors are shown, not rethrown, so the page still constructs, possibly with
                // Library and Player unset.
                App.DisplayMessage(e, ".ctor");
            }
        }
    }
}
