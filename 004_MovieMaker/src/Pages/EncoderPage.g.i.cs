#pragma warning disable 1591

// Written by hand: what the XAML compiler generates from EncoderPage.xaml (there is no XAML compiler here).

namespace MovieMaker.Pages {
    
    
    partial class EncoderPage : global::Windows.UI.Xaml.Controls.Page, global::Windows.UI.Xaml.Markup.IComponentConnector {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton AppBarButtonAccept;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton AppBarVideoInfo;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid LayoutRoot;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockTitle;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBox TextBoxFileName;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBox TextBoxDestinationFolder;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonBrowseDestinationFolder;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.StackPanel PanelVideo;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ComboBox ComboBoxFormat;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ComboBox ComboBoxQuality;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ComboBox ComboBoxRate;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Slider SliderFps;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.StackPanel PanelAudio;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ComboBox ComboBoxAudioFormat;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ComboBox ComboBoxAudioChannels;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ComboBox ComboBoxAudioQuality;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ComboBox ComboBoxAudioSampleRate;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ComboBox ComboBoxAudioBit4Sample;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Pages/EncoderPage.xaml"));

            AppBarButtonAccept = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("AppBarButtonAccept");
            AppBarVideoInfo = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("AppBarVideoInfo");
            LayoutRoot = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("LayoutRoot");
            TextBlockTitle = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockTitle");
            TextBoxFileName = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("TextBoxFileName");
            TextBoxDestinationFolder = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("TextBoxDestinationFolder");
            ButtonBrowseDestinationFolder = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonBrowseDestinationFolder");
            PanelVideo = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("PanelVideo");
            ComboBoxFormat = (global::Windows.UI.Xaml.Controls.ComboBox)this.FindName("ComboBoxFormat");
            ComboBoxQuality = (global::Windows.UI.Xaml.Controls.ComboBox)this.FindName("ComboBoxQuality");
            ComboBoxRate = (global::Windows.UI.Xaml.Controls.ComboBox)this.FindName("ComboBoxRate");
            SliderFps = (global::Windows.UI.Xaml.Controls.Slider)this.FindName("SliderFps");
            PanelAudio = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("PanelAudio");
            ComboBoxAudioFormat = (global::Windows.UI.Xaml.Controls.ComboBox)this.FindName("ComboBoxAudioFormat");
            ComboBoxAudioChannels = (global::Windows.UI.Xaml.Controls.ComboBox)this.FindName("ComboBoxAudioChannels");
            ComboBoxAudioQuality = (global::Windows.UI.Xaml.Controls.ComboBox)this.FindName("ComboBoxAudioQuality");
            ComboBoxAudioSampleRate = (global::Windows.UI.Xaml.Controls.ComboBox)this.FindName("ComboBoxAudioSampleRate");
            ComboBoxAudioBit4Sample = (global::Windows.UI.Xaml.Controls.ComboBox)this.FindName("ComboBoxAudioBit4Sample");
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target) {
            switch(connectionId)
            {
            case 1:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonAccept_Click;
                break;
            case 2:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarVideoInfo_Click;
                break;
            case 3:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonBrowseDestinationFolder_Click;
                break;
            case 4:
                ((global::Windows.UI.Xaml.Controls.Primitives.Selector)(target)).SelectionChanged += this.ComboBoxFormat_SelectionChanged;
                break;
            case 5:
                ((global::Windows.UI.Xaml.Controls.Primitives.Selector)(target)).SelectionChanged += this.ComboBoxAudioFormat_SelectionChanged;
                break;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
