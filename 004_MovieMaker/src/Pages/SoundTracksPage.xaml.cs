using Ralrevia.IAPTools;
using System;

namespace MovieMaker.Pages
{
    /// <summary>
    /// The exclusive soundtrack library (product ExclusiveTrackLibrary).
    /// </summary>
    public sealed partial class SoundTracksPage : TrackLibraryBasePage
    {
        public SoundTracksPage()
        {
            try
            {
                this.InitializeComponent();

                Library = IAPHelper.ProductId.ExclusiveTrackLibrary;
                // mediaPlayer is only assigned inside InitializeComponent, so this must stay after
                // it or Player gets null.
                Player = mediaPlayer;
            }
            catch (Exception e)
            {
                App.DisplayMessage(e, ".ctor");
            }
        }
    }
}
