#pragma warning disable 1591

// Written by hand: what the XAML compiler generates from TrimPage.xaml (there is no XAML compiler here).

namespace MovieMaker {
    
    
    partial class TrimPage : global::Windows.UI.Xaml.Controls.Page, global::Windows.UI.Xaml.Markup.IComponentConnector {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton AppBarButtonCancel;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton AppBarButtonAccept;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton AppBarVideoInfo;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid MainScreens;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid PanelMovieplayer;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid PanelMoviePreview;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.StackPanel TrackBar;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid PanelTrimLabels;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.StackPanel StackPanelCustomTime;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBox TextBlockMinute;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBox TextBlockSeconds;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBox TextBlockMilliseconds;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Ralrevia.Controls.RangeSlider SliderRulerTrim;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Ralrevia.Controls.RangeSlider SliderRulerCrop;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Slider SliderRulerSplit;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.StackPanel PanelPrevNextFrame;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonPrevFrame;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonNextFrame;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridDurations;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.StackPanel stackPanelPosition;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.StackPanel PanelTrimLegend;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockLegend;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockPosition;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockSeparator;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockDuration;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.StackPanel StackPanelTrimEnd;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockTrimEnd;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockTrimStart;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.MediaElement mediaPlayer;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridMediaPlayerControls;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid grid2;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton ButtonPlayPause;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton ButtonPause;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridAudioMeter;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ProgressBar ProgressBarRightChannelAmplitude;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ProgressBar ProgressBarLeftChannelAmplitude;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Slider SliderRuler2;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid ButtonScaleRestore;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid ButtonScaleUniformToFit;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///TrimPage.xaml"));

            AppBarButtonCancel = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("AppBarButtonCancel");
            AppBarButtonAccept = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("AppBarButtonAccept");
            AppBarVideoInfo = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("AppBarVideoInfo");
            MainScreens = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("MainScreens");
            PanelMovieplayer = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("PanelMovieplayer");
            PanelMoviePreview = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("PanelMoviePreview");
            TrackBar = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("TrackBar");
            PanelTrimLabels = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("PanelTrimLabels");
            StackPanelCustomTime = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("StackPanelCustomTime");
            TextBlockMinute = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("TextBlockMinute");
            TextBlockSeconds = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("TextBlockSeconds");
            TextBlockMilliseconds = (global::Windows.UI.Xaml.Controls.TextBox)this.FindName("TextBlockMilliseconds");
            SliderRulerTrim = (global::Ralrevia.Controls.RangeSlider)this.FindName("SliderRulerTrim");
            SliderRulerCrop = (global::Ralrevia.Controls.RangeSlider)this.FindName("SliderRulerCrop");
            SliderRulerSplit = (global::Windows.UI.Xaml.Controls.Slider)this.FindName("SliderRulerSplit");
            PanelPrevNextFrame = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("PanelPrevNextFrame");
            ButtonPrevFrame = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonPrevFrame");
            ButtonNextFrame = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonNextFrame");
            GridDurations = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridDurations");
            stackPanelPosition = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("stackPanelPosition");
            PanelTrimLegend = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("PanelTrimLegend");
            TextBlockLegend = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockLegend");
            TextBlockPosition = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockPosition");
            TextBlockSeparator = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockSeparator");
            TextBlockDuration = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockDuration");
            StackPanelTrimEnd = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("StackPanelTrimEnd");
            TextBlockTrimEnd = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockTrimEnd");
            TextBlockTrimStart = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockTrimStart");
            mediaPlayer = (global::Windows.UI.Xaml.Controls.MediaElement)this.FindName("mediaPlayer");
            GridMediaPlayerControls = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridMediaPlayerControls");
            grid2 = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("grid2");
            ButtonPlayPause = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("ButtonPlayPause");
            ButtonPause = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("ButtonPause");
            GridAudioMeter = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridAudioMeter");
            ProgressBarRightChannelAmplitude = (global::Windows.UI.Xaml.Controls.ProgressBar)this.FindName("ProgressBarRightChannelAmplitude");
            ProgressBarLeftChannelAmplitude = (global::Windows.UI.Xaml.Controls.ProgressBar)this.FindName("ProgressBarLeftChannelAmplitude");
            SliderRuler2 = (global::Windows.UI.Xaml.Controls.Slider)this.FindName("SliderRuler2");
            ButtonScaleRestore = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("ButtonScaleRestore");
            ButtonScaleUniformToFit = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("ButtonScaleUniformToFit");
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target) {
            switch(connectionId)
            {
            case 1:
                ((global::Windows.UI.Xaml.FrameworkElement)(target)).Loaded += this.TrimPage_Loaded;
                break;
            case 2:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonCancel_Click;
                break;
            case 3:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonAccept_Click;
                break;
            case 4:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarVideoInfo_Click;
                break;
            case 5:
                ((global::Ralrevia.Controls.RangeSlider)(target)).ValueChanged += this.SliderRuler_ValueChanged;
                break;
            case 6:
                ((global::Ralrevia.Controls.RangeSlider)(target)).ValueChanged += this.SliderRuler_ValueChanged;
                break;
            case 7:
                ((global::Windows.UI.Xaml.Controls.Primitives.RangeBase)(target)).ValueChanged += this.SliderRulerSplit_ValueChanged;
                break;
            case 8:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonPrevFrame_Click;
                break;
            case 9:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonNextFrame_Click;
                break;
            case 10:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.Rectangle_Tapped;
                break;
            case 11:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.TextBlockTrimEnd_Tapped;
                break;
            case 12:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.TextBlockTrimEnd_Tapped;
                break;
            case 13:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.TextBlockTrimStart_Tapped;
                break;
            case 14:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.TextBlockTrimStart_Tapped;
                break;
            case 15:
                ((global::Windows.UI.Xaml.Controls.MediaElement)(target)).CurrentStateChanged += this.mediaPlayer_CurrentStateChanged;
                ((global::Windows.UI.Xaml.Controls.MediaElement)(target)).MediaOpened += this.mediaPlayer_MediaOpened;
                break;
            case 16:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.GridMediaPlayerControls_Tapped;
                break;
            case 17:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonPlayPause_Click;
                break;
            case 18:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonPlayPause_Click;
                break;
            case 19:
                ((global::Windows.UI.Xaml.UIElement)(target)).PointerEntered += this.SliderRuler2_PointerEntered;
                ((global::Windows.UI.Xaml.UIElement)(target)).PointerCaptureLost += this.SliderRuler2_PointerCaptureLost;
                break;
            case 20:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonScaleRestore_Tapped;
                break;
            case 21:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonScaleUniformToFit_Tapped;
                break;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
