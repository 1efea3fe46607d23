#pragma warning disable 1591

// Written by hand: what the XAML compiler generates from VideoCapturePage.xaml (there is no XAML compiler here).

namespace MovieMaker.Pages {
    
    
    partial class VideoCapturePage : global::Windows.UI.Xaml.Controls.Page, global::Windows.UI.Xaml.Markup.IComponentConnector {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_TapToFocus;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_TapToFocusCompleted;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid LayoutRoot;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualStateGroup OrientationStates;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState PortraitState;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState LandscapeLeftState;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState LandscapeRightState;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualStateGroup SettingsGroup;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState SettingsHiddenState;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState ExposureState;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState WhiteBalanceState;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState FocusState;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualStateGroup SettingsModeGroup;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState AutomaticState;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState ManualState;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState ContinuousState;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState FixedState;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.CaptureElement previewElement1;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Canvas canvas;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridSettings;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonCaptureVideo;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonCapturePhoto;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockFocus;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockFocusContinuous;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockFocusFixed;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockWhiteBalance;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockExposure;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockTimer;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridAudioMeter;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ProgressBar ProgressBarRightChannelAmplitude;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ProgressBar ProgressBarLeftChannelAmplitude;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle RectangleSettingsBackground;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Primitives.ToggleButton ToggleButtonFocus;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Primitives.ToggleButton ToggleButtonWhiteBalance;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Primitives.ToggleButton ToggleButtonExposure;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridScales;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridSliders;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonSettingsMode;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridAutomatic;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridManual;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridContinuos;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridFixed;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Slider SliderExposure;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Slider SliderWhiteBalance;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Slider SliderFocus;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridExposureScale;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridWhiteBalanceScale;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridFocusScale;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridTapToFocus;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Ellipse ellipse;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Pages/VideoCapturePage.xaml"));

            SB_TapToFocus = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_TapToFocus");
            SB_TapToFocusCompleted = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_TapToFocusCompleted");
            LayoutRoot = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("LayoutRoot");
            OrientationStates = (global::Windows.UI.Xaml.VisualStateGroup)this.FindName("OrientationStates");
            PortraitState = (global::Windows.UI.Xaml.VisualState)this.FindName("PortraitState");
            LandscapeLeftState = (global::Windows.UI.Xaml.VisualState)this.FindName("LandscapeLeftState");
            LandscapeRightState = (global::Windows.UI.Xaml.VisualState)this.FindName("LandscapeRightState");
            SettingsGroup = (global::Windows.UI.Xaml.VisualStateGroup)this.FindName("SettingsGroup");
            SettingsHiddenState = (global::Windows.UI.Xaml.VisualState)this.FindName("SettingsHiddenState");
            ExposureState = (global::Windows.UI.Xaml.VisualState)this.FindName("ExposureState");
            WhiteBalanceState = (global::Windows.UI.Xaml.VisualState)this.FindName("WhiteBalanceState");
            FocusState = (global::Windows.UI.Xaml.VisualState)this.FindName("FocusState");
            SettingsModeGroup = (global::Windows.UI.Xaml.VisualStateGroup)this.FindName("SettingsModeGroup");
            AutomaticState = (global::Windows.UI.Xaml.VisualState)this.FindName("AutomaticState");
            ManualState = (global::Windows.UI.Xaml.VisualState)this.FindName("ManualState");
            ContinuousState = (global::Windows.UI.Xaml.VisualState)this.FindName("ContinuousState");
            FixedState = (global::Windows.UI.Xaml.VisualState)this.FindName("FixedState");
            previewElement1 = (global::Windows.UI.Xaml.Controls.CaptureElement)this.FindName("previewElement1");
            canvas = (global::Windows.UI.Xaml.Controls.Canvas)this.FindName("canvas");
            GridSettings = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridSettings");
            ButtonCaptureVideo = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonCaptureVideo");
            ButtonCapturePhoto = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonCapturePhoto");
            TextBlockFocus = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockFocus");
            TextBlockFocusContinuous = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockFocusContinuous");
            TextBlockFocusFixed = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockFocusFixed");
            TextBlockWhiteBalance = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockWhiteBalance");
            TextBlockExposure = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockExposure");
            TextBlockTimer = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockTimer");
            GridAudioMeter = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridAudioMeter");
            ProgressBarRightChannelAmplitude = (global::Windows.UI.Xaml.Controls.ProgressBar)this.FindName("ProgressBarRightChannelAmplitude");
            ProgressBarLeftChannelAmplitude = (global::Windows.UI.Xaml.Controls.ProgressBar)this.FindName("ProgressBarLeftChannelAmplitude");
            RectangleSettingsBackground = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("RectangleSettingsBackground");
            ToggleButtonFocus = (global::Windows.UI.Xaml.Controls.Primitives.ToggleButton)this.FindName("ToggleButtonFocus");
            ToggleButtonWhiteBalance = (global::Windows.UI.Xaml.Controls.Primitives.ToggleButton)this.FindName("ToggleButtonWhiteBalance");
            ToggleButtonExposure = (global::Windows.UI.Xaml.Controls.Primitives.ToggleButton)this.FindName("ToggleButtonExposure");
            GridScales = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridScales");
            GridSliders = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridSliders");
            ButtonSettingsMode = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonSettingsMode");
            GridAutomatic = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridAutomatic");
            GridManual = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridManual");
            GridContinuos = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridContinuos");
            GridFixed = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridFixed");
            SliderExposure = (global::Windows.UI.Xaml.Controls.Slider)this.FindName("SliderExposure");
            SliderWhiteBalance = (global::Windows.UI.Xaml.Controls.Slider)this.FindName("SliderWhiteBalance");
            SliderFocus = (global::Windows.UI.Xaml.Controls.Slider)this.FindName("SliderFocus");
            GridExposureScale = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridExposureScale");
            GridWhiteBalanceScale = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridWhiteBalanceScale");
            GridFocusScale = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridFocusScale");
            GridTapToFocus = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridTapToFocus");
            ellipse = (global::Windows.UI.Xaml.Shapes.Ellipse)this.FindName("ellipse");
            rectangle = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle");
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target) {
            switch(connectionId)
            {
            case 1:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.canvas_Tapped;
                break;
            case 2:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonCapture_Click;
                break;
            case 3:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonCapturePhoto_Click;
                break;
            case 4:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ToggleButtonFocus_Click;
                break;
            case 5:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ToggleButtonWhiteBalance_Click;
                break;
            case 6:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ToggleButtonExposure_Click;
                break;
            case 7:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonSettingsMode_Click;
                break;
            case 8:
                ((global::Windows.UI.Xaml.Controls.Primitives.RangeBase)(target)).ValueChanged += this.SliderExposure_ValueChanged;
                break;
            case 9:
                ((global::Windows.UI.Xaml.Controls.Primitives.RangeBase)(target)).ValueChanged += this.SliderWhiteBalance_ValueChanged;
                break;
            case 10:
                ((global::Windows.UI.Xaml.Controls.Primitives.RangeBase)(target)).ValueChanged += this.SliderFocus_ValueChanged;
                break;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
