#pragma warning disable 1591
//------------------------------------------------------------------------------
// Written by hand as the XAML compiler would generate it from TrackLibraryPage.xaml
// (there is no XAML compiler in this build).
//------------------------------------------------------------------------------

namespace MovieMaker.Pages {
    
    
    partial class TrackLibraryPage : global::MovieMaker.Pages.TrackLibraryBasePage, global::Windows.UI.Xaml.Markup.IComponentConnector {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.MediaElement mediaPlayer;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Pages/TrackLibraryPage.xaml"), global::Windows.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
            mediaPlayer = (global::Windows.UI.Xaml.Controls.MediaElement)this.FindName("mediaPlayer");
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target) {
            switch(connectionId)
            {
            case 1:
                ((global::MovieMaker.TrackDownloader)(target)).PlayStarted += this.TrackDownloader_PlayStarted;
                ((global::MovieMaker.TrackDownloader)(target)).Stopped += this.TrackDownloader_Stopped;
                ((global::MovieMaker.TrackDownloader)(target)).SelectionEnabled += this.TrackDownloader_SelectionEnabled;
                break;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
