#pragma warning disable 1591
//------------------------------------------------------------------------------
// Written by hand as the XAML compiler would generate it from ZenbedorBrowser.xaml
// (there is no XAML compiler in this build).
//------------------------------------------------------------------------------

namespace RennoNo {
    
    
    partial class ZenbedorBrowser : global::Windows.UI.Xaml.Controls.Page {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.WebView ZenbedorWebBrowser;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ProgressBar loadingBar;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///RennoNo/ZenbedorBrowser.xaml"), global::Windows.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Nested);
            ZenbedorWebBrowser = (global::Windows.UI.Xaml.Controls.WebView)this.FindName("ZenbedorWebBrowser");
            loadingBar = (global::Windows.UI.Xaml.Controls.ProgressBar)this.FindName("loadingBar");
        }
    }
}

#pragma warning restore 1591
