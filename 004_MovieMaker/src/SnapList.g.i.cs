#pragma warning disable 1591
//------------------------------------------------------------------------------
// Written by hand as the XAML compiler would generate it from SnapList.xaml
// (there is no XAML compiler in this build).
//------------------------------------------------------------------------------

namespace MovieMaker {
    
    
    partial class SnapList : global::Windows.UI.Xaml.Controls.Page {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ScrollViewer Scroller;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///SnapList.xaml"), global::Windows.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
            Scroller = (global::Windows.UI.Xaml.Controls.ScrollViewer)this.FindName("Scroller");
        }
    }
}

#pragma warning restore 1591
