#pragma warning disable 1591

// Written by hand: the entry point the XAML compiler generates for App.xaml (there is no XAML compiler here).

namespace MovieMaker {
    
    
    public static class Program {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        static void Main(string[] args) {
            global::WinRT.ComWrappersSupport.InitializeComWrappers();
            global::Windows.UI.Xaml.Application.Start((p) => new App());
        }
    }
}

#pragma warning restore 1591
