#pragma warning disable 1591
//------------------------------------------------------------------------------
// Written by hand as the XAML compiler would generate it from U.xaml
// (there is no XAML compiler in this build).
//------------------------------------------------------------------------------

namespace MovieMaker.Pages.Plugins.Uploader {
    
    
    partial class U : global::Windows.UI.Xaml.Controls.Page, global::Windows.UI.Xaml.Markup.IComponentConnector {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton AppBarButtonCancel;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton AppBarButtonAccept;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton AppBarVideoInfo;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Image ImageThumb;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.CheckBox CheckBoxSaveAccount;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBox TextDescription;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.PasswordBox TextPassword;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBox TextUsername;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Pages/Plugins/Uploader/U.xaml"), global::Windows.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
            AppBarButtonCancel = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("AppBarButtonCancel");
            AppBarButtonAccept = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("AppBarButtonAccept");
            AppBarVideoInfo = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("AppBarVideoInfo");
            ImageThumb = (global::Windows.UI.Xaml.Controls.Image)this.FindName("ImageThumb");
            CheckBoxSaveAccount = (global::Windows.UI.Xaml.Controls.CheckBox)this.FindName("CheckBoxSaveAccount");
            TextDescription = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("TextDescription");
            TextPassword = (global::Windows.UI.Xaml.Controls.PasswordBox)this.FindName("TextPassword");
            TextUsername = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("TextUsername");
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
            case 4:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.CheckBoxSaveAccount_Click;
                break;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
