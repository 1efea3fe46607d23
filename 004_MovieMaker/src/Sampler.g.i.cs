#pragma warning disable 1591

// Written by hand: what the XAML compiler generates from Sampler.xaml (there is no XAML compiler here).

namespace MovieMaker {
    
    
    partial class Sampler : global::Windows.UI.Xaml.Controls.UserControl {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_CrossFade;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_Fade;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_FadeOut;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_FadeIn;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_SlideLeft;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_SlideTop;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_SlideRight;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_SlideBottom;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_OverlayStripesSimple1;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_Twist;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_Fold;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_RotateZoom;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame KeyFrameRotateZoom_Rotation2;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame KeyFrameRotateZoom_Rotation1;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid StandardContainer;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Image StandardImage1;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Image StandardImage2;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle OverlayStripeRect1;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle OverlayStripeRect2;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle OverlayStripeRect3;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle OverlayStripeRect4;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle OverlayStripeRect5;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle OverlayStripeRect6;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Sampler.xaml"));

            SB_CrossFade = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_CrossFade");
            SB_Fade = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_Fade");
            SB_FadeOut = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_FadeOut");
            SB_FadeIn = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_FadeIn");
            SB_SlideLeft = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_SlideLeft");
            SB_SlideTop = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_SlideTop");
            SB_SlideRight = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_SlideRight");
            SB_SlideBottom = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_SlideBottom");
            SB_OverlayStripesSimple1 = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_OverlayStripesSimple1");
            SB_Twist = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_Twist");
            SB_Fold = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_Fold");
            SB_RotateZoom = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_RotateZoom");
            KeyFrameRotateZoom_Rotation2 = (global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame)this.FindName("KeyFrameRotateZoom_Rotation2");
            KeyFrameRotateZoom_Rotation1 = (global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame)this.FindName("KeyFrameRotateZoom_Rotation1");
            StandardContainer = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("StandardContainer");
            StandardImage1 = (global::Windows.UI.Xaml.Controls.Image)this.FindName("StandardImage1");
            StandardImage2 = (global::Windows.UI.Xaml.Controls.Image)this.FindName("StandardImage2");
            OverlayStripeRect1 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("OverlayStripeRect1");
            OverlayStripeRect2 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("OverlayStripeRect2");
            OverlayStripeRect3 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("OverlayStripeRect3");
            OverlayStripeRect4 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("OverlayStripeRect4");
            OverlayStripeRect5 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("OverlayStripeRect5");
            OverlayStripeRect6 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("OverlayStripeRect6");
        }
    }
}

#pragma warning restore 1591
