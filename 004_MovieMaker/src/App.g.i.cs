#pragma warning disable 1591

// Written by hand: what the XAML compiler generates from App.xaml (there is no XAML compiler here).

namespace MovieMaker {
    
    
    public sealed partial class App : global::Windows.UI.Xaml.Application {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///App.xaml"));
        }
    }
}

#pragma warning restore 1591
