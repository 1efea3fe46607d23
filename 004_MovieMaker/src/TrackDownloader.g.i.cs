#pragma warning disable 1591
//------------------------------------------------------------------------------
// Written by hand as the XAML compiler would generate it from TrackDownloader.xaml
// (there is no XAML compiler in this build).
//------------------------------------------------------------------------------

namespace MovieMaker {
    
    
    partial class TrackDownloader : global::Windows.UI.Xaml.Controls.UserControl, global::Windows.UI.Xaml.Markup.IComponentConnector {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.UserControl TrackDownloaderUC;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualStateGroup LibraryStates;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState InLibraryState;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState NotInLibraryState;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState SelectionDisabledState;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState SelectionEnabledState;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualStateGroup ProgressBarStates;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState ProgressVisible;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState ProgressHidden;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonEnableSelection;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid PlayerButtonsContainer;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonDownload;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.StackPanel TrackInfoContainer;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.StackPanel ProgressContainer;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock ProgressText;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ProgressBar Progress;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonPlay;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonStop;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///TrackDownloader.xaml"), global::Windows.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
            TrackDownloaderUC = (global::Windows.UI.Xaml.Controls.UserControl)this.FindName("TrackDownloaderUC");
            LibraryStates = (global::Windows.UI.Xaml.VisualStateGroup)this.FindName("LibraryStates");
            InLibraryState = (global::Windows.UI.Xaml.VisualState)this.FindName("InLibraryState");
            NotInLibraryState = (global::Windows.UI.Xaml.VisualState)this.FindName("NotInLibraryState");
            SelectionDisabledState = (global::Windows.UI.Xaml.VisualState)this.FindName("SelectionDisabledState");
            SelectionEnabledState = (global::Windows.UI.Xaml.VisualState)this.FindName("SelectionEnabledState");
            ProgressBarStates = (global::Windows.UI.Xaml.VisualStateGroup)this.FindName("ProgressBarStates");
            ProgressVisible = (global::Windows.UI.Xaml.VisualState)this.FindName("ProgressVisible");
            ProgressHidden = (global::Windows.UI.Xaml.VisualState)this.FindName("ProgressHidden");
            ButtonEnableSelection = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonEnableSelection");
            PlayerButtonsContainer = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("PlayerButtonsContainer");
            ButtonDownload = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonDownload");
            TrackInfoContainer = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("TrackInfoContainer");
            ProgressContainer = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("ProgressContainer");
            ProgressText = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("ProgressText");
            Progress = (global::Windows.UI.Xaml.Controls.ProgressBar)this.FindName("Progress");
            ButtonPlay = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonPlay");
            ButtonStop = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonStop");
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target) {
            switch(connectionId)
            {
            case 1:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonEnableSelection_Tapped;
                break;
            case 2:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonDownload_Tapped;
                break;
            case 3:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonPlay_Tapped;
                break;
            case 4:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonStop_Tapped;
                break;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
