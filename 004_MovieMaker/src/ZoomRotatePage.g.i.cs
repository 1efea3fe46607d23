#pragma warning disable 1591

// Written by hand: what the XAML compiler generates from ZoomRotatePage.xaml (there is no XAML compiler here).

namespace MovieMaker {
    
    
    partial class ZoomRotatePage : global::Windows.UI.Xaml.Controls.Page, global::Windows.UI.Xaml.Markup.IComponentConnector {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle1;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle2;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle3;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle4;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle5;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle6;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle7;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle8;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle9;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle10;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle11;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle12;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle13;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle14;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle15;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle16;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle17;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle18;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle19;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle rectangle20;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton AppBarButtonCancel;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton AppBarButtonAccept;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid LayoutRoot;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::MovieMaker.Sampler Sampler;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Grid MainPanel;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.StackPanel PanelControls;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Slider SliderDuration;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Slider SliderRotation;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Shapes.Rectangle RectangleBackground;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.Button ButtonBackground;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::MovieMaker.Sampler PreviewSampler;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        internal global::Windows.UI.Xaml.Controls.AppBarButton ButtonPlay;
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        private bool _contentLoaded;
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;

            _contentLoaded = true;
            global::Windows.UI.Xaml.Application.LoadComponent(this, new global::System.Uri("ms-appx:///ZoomRotatePage.xaml"));

            rectangle1 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle1");
            rectangle2 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle2");
            rectangle3 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle3");
            rectangle4 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle4");
            rectangle5 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle5");
            rectangle6 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle6");
            rectangle7 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle7");
            rectangle8 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle8");
            rectangle9 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle9");
            rectangle10 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle10");
            rectangle11 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle11");
            rectangle12 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle12");
            rectangle13 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle13");
            rectangle14 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle14");
            rectangle15 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle15");
            rectangle16 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle16");
            rectangle17 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle17");
            rectangle18 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle18");
            rectangle19 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle19");
            rectangle20 = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("rectangle20");
            AppBarButtonCancel = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("AppBarButtonCancel");
            AppBarButtonAccept = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("AppBarButtonAccept");
            LayoutRoot = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("LayoutRoot");
            Sampler = (global::MovieMaker.Sampler)this.FindName("Sampler");
            MainPanel = (global::Windows.UI.Xaml.Controls.Grid)this.FindName("MainPanel");
            PanelControls = (global::Windows.UI.Xaml.Controls.StackPanel)this.FindName("PanelControls");
            SliderDuration = (global::Windows.UI.Xaml.Controls.Slider)this.FindName("SliderDuration");
            SliderRotation = (global::Windows.UI.Xaml.Controls.Slider)this.FindName("SliderRotation");
            RectangleBackground = (global::Windows.UI.Xaml.Shapes.Rectangle)this.FindName("RectangleBackground");
            ButtonBackground = (global::Windows.UI.Xaml.Controls.Button)this.FindName("ButtonBackground");
            PreviewSampler = (global::MovieMaker.Sampler)this.FindName("PreviewSampler");
            ButtonPlay = (global::Windows.UI.Xaml.Controls.AppBarButton)this.FindName("ButtonPlay");
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target) {
            switch(connectionId)
            {
            case 1:
                ((global::Windows.UI.Xaml.FrameworkElement)(target)).Loaded += this.ZoomRotate_Loaded;
                break;
            case 2:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 3:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 4:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 5:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 6:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 7:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 8:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 9:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 10:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 11:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 12:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 13:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 14:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 15:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 16:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 17:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 18:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 19:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 20:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 21:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
                break;
            case 22:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonCancel_Click;
                break;
            case 23:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonAccept_Click;
                break;
            case 24:
                ((global::MovieMaker.Sampler)(target)).Completed += this.Sampler_Completed;
                ((global::MovieMaker.Sampler)(target)).OnProgress += this.Sampler_OnProgress;
                break;
            case 25:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonBackground_Tapped;
                break;
            case 26:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonBackground_Tapped;
                break;
            case 27:
                ((global::MovieMaker.Sampler)(target)).Completed += this.PreviewSampler_Completed;
                break;
            case 28:
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonPlay_Tapped;
                break;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
