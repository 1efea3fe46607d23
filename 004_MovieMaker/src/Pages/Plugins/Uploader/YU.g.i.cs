#pragma warning disable 1591
//------------------------------------------------------------------------------
// Written by hand as the XAML compiler would generate it from YU.xaml
// (there is no XAML compiler in this build).
//------------------------------------------------------------------------------

namespace MovieMaker.Pages.Plugins.Uploader {
    
    
    partial class YU : global::Windows.UI.Xaml.Controls.Page, global::Windows.UI.Xaml.Markup.IComponentConnector {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton AppBarButtonCancel;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton AppBarButtonAccept;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton AppBarVideoInfo;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Image ImageThumb;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBox TextDescription;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBox TextTags;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBox TextTitle;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Pages/Plugins/Uploader/YU.xaml"), global::Windows.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
            AppBarButtonCancel = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("AppBarButtonCancel");
            AppBarButtonAccept = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("AppBarButtonAccept");
            AppBarVideoInfo = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("AppBarVideoInfo");
            ImageThumb = (global::Windows.UI.Xaml.Controls.Image)this.FindName("ImageThumb");
            TextDescription = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("TextDescription");
            TextTags = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("TextTags");
            TextTitle = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("TextTitle");
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target) {
            switch(connectionId)
            {
            case 1:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonCancel_Click;
                break;
            case 2:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonAccept_Click;
                break;
            case 3:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarVideoInfo_Click;
                break;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
