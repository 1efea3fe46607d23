#pragma warning disable 1591
//------------------------------------------------------------------------------
// Written by hand as the XAML compiler would generate it from FeelingLuckyPage.xaml
// (there is no XAML compiler in this build).
//------------------------------------------------------------------------------

namespace MovieMaker.Pages {
    
    
    partial class FeelingLuckyPage : global::Windows.UI.Xaml.Controls.Page, global::Windows.UI.Xaml.Markup.IComponentConnector {
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_Rays;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_Waiting;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_Wheel1;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame SB_Wheel1_StartKeyFrame;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame SB_Wheel1_EndKeyFrame;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_Wheel2;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame SB_Wheel2_StartKeyFrame;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame SB_Wheel2_EndKeyFrame;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_Wheel3;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame SB_Wheel3_StartKeyFrame;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame SB_Wheel3_EndKeyFrame;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_SlotShine;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.Animation.Storyboard SB_LeverReturn;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid LayoutRoot;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualStateGroup PageLoadingStates;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState LoadingState;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.VisualState NormalState;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid GridLoading;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle RectangleLoading;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid LeverContainer;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonBuyCoins;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockPrize;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Border LeverTrack;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid LeverHandle;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.CompositeTransform LeverHandleTransform;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle LeverHandleActiveBackground;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Border ShineBorder;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ItemsControl Wheel3;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.CompositeTransform Wheel3Transform;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ItemsControl Wheel2;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.CompositeTransform Wheel2Transform;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.ItemsControl Wheel1;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Media.CompositeTransform Wheel1Transform;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonToggleSoundOn;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonToggleSoundOff;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.TextBlock TextBlockCredit;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///Pages/FeelingLuckyPage.xaml"), global::Windows.UI.Xaml.Controls.Primitives.ComponentResourceLocation.Application);
            SB_Rays = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_Rays");
            SB_Waiting = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_Waiting");
            SB_Wheel1 = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_Wheel1");
            SB_Wheel1_StartKeyFrame = (global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame)this.FindName("SB_Wheel1_StartKeyFrame");
            SB_Wheel1_EndKeyFrame = (global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame)this.FindName("SB_Wheel1_EndKeyFrame");
            SB_Wheel2 = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_Wheel2");
            SB_Wheel2_StartKeyFrame = (global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame)this.FindName("SB_Wheel2_StartKeyFrame");
            SB_Wheel2_EndKeyFrame = (global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame)this.FindName("SB_Wheel2_EndKeyFrame");
            SB_Wheel3 = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_Wheel3");
            SB_Wheel3_StartKeyFrame = (global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame)this.FindName("SB_Wheel3_StartKeyFrame");
            SB_Wheel3_EndKeyFrame = (global::Windows.UI.Xaml.Media.Animation.EasingDoubleKeyFrame)this.FindName("SB_Wheel3_EndKeyFrame");
            SB_SlotShine = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_SlotShine");
            SB_LeverReturn = (global::Windows.UI.Xaml.Media.Animation.Storyboard)this.FindName("SB_LeverReturn");
            LayoutRoot = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("LayoutRoot");
            PageLoadingStates = (global::Windows.UI.Xaml.VisualStateGroup)this.FindName("PageLoadingStates");
            LoadingState = (global::Windows.UI.Xaml.VisualState)this.FindName("LoadingState");
            NormalState = (global::Windows.UI.Xaml.VisualState)this.FindName("NormalState");
            GridLoading = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("GridLoading");
            RectangleLoading = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("RectangleLoading");
            LeverContainer = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("LeverContainer");
            ButtonBuyCoins = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonBuyCoins");
            TextBlockPrize = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockPrize");
            LeverTrack = (global::Windows.UI.Xaml.Controls.Border)this.FindName("LeverTrack");
            LeverHandle = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("LeverHandle");
            LeverHandleTransform = (global::Windows.UI.Xaml.Media.CompositeTransform)this.FindName("LeverHandleTransform");
            LeverHandleActiveBackground = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("LeverHandleActiveBackground");
            ShineBorder = (global::Windows.UI.Xaml.Controls.Border)this.FindName("ShineBorder");
            Wheel3 = (global::Windows.UI.Xaml.Controls.ItemsControl)this.FindName("Wheel3");
            Wheel3Transform = (global::Windows.UI.Xaml.Media.CompositeTransform)this.FindName("Wheel3Transform");
            Wheel2 = (global::Windows.UI.Xaml.Controls.ItemsControl)this.FindName("Wheel2");
            Wheel2Transform = (global::Windows.UI.Xaml.Media.CompositeTransform)this.FindName("Wheel2Transform");
            Wheel1 = (global::Windows.UI.Xaml.Controls.ItemsControl)this.FindName("Wheel1");
            Wheel1Transform = (global::Windows.UI.Xaml.Media.CompositeTransform)this.FindName("Wheel1Transform");
            ButtonToggleSoundOn = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonToggleSoundOn");
            ButtonToggleSoundOff = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonToggleSoundOff");
            TextBlockCredit = (global::Windows.UI.Xaml.Controls.TextBlock)this.FindName("TextBlockCredit");
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target) {
            switch(connectionId)
            {
            case 1:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonBuyCoins_Tapped;
                break;
            case 2:
                ((global::Windows.UI.Xaml.UIElement)(target)).ManipulationStarted += this.LeverHandle_ManipulationStarted;
                ((global::Windows.UI.Xaml.UIElement)(target)).ManipulationDelta += this.LeverHandle_ManipulationDelta;
                ((global::Windows.UI.Xaml.UIElement)(target)).ManipulationCompleted += this.LeverHandle_ManipulationCompleted;
                break;
            case 3:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonToggleSoundOn_Tapped;
                break;
            case 4:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonToggleSoundOff_Tapped;
                break;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
