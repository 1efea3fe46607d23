#pragma warning disable 1591

namespace MovieMaker {
    
    
    public sealed partial class MainPage : global::Windows.UI.Xaml.Controls.Page, global::MovieMaker.IFileOpenPickerContinuable, global::MovieMaker.IFileSavePickerContinuable, global::Windows.UI.Xaml.Markup.IComponentConnector {

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks", " 4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void Connect(int connectionId, object target) {
            switch(connectionId)
            {
            case 1:
            #line 770 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 2:
            #line 615 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 3:
            #line 460 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 4:
            #line 425 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 5:
            #line 388 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 6:
            #line 345 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 7:
            #line 313 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 8:
            #line 281 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 9:
            #line 249 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 10:
            #line 202 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 11:
            #line 170 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 12:
            #line 121 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 13:
            #line 71 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 14:
            #line 722 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 15:
            #line 698 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 16:
            #line 664 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 17:
            #line 514 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 18:
            #line 490 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 19:
            #line 445 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 20:
            #line 373 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ColorPicker_Tapped;
            #line default
                break;
            case 21:
            #line 214 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarRestart_Click;
            #line default
                break;
            case 22:
            #line 210 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonContinueLastProject_Click;
            #line default
                break;
            case 23:
            #line 206 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonLoadProject_Click;
            #line default
                break;
            case 24:
            #line 202 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarExtraContent_Click;
            #line default
                break;
            case 25:
            #line 197 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonHelp_Click;
            #line default
                break;
            case 26:
            #line 193 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonAbout_Click;
            #line default
                break;
            case 27:
            #line 186 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarCleanTemp_Click;
            #line default
                break;
            case 28:
            #line 182 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonTools_Click;
            #line default
                break;
            case 29:
            #line 178 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonShare_Click;
            #line default
                break;
            case 30:
            #line 174 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonSave_Click;
            #line default
                break;
            case 31:
            #line 170 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonAdd_Click;
            #line default
                break;
            case 32:
            #line 166 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonCancel_Click;
            #line default
                break;
            case 33:
            #line 161 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.AppBarButtonAccept_Click;
            #line default
                break;
            case 34:
            #line 344 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Media.Animation.Timeline)(target)).Completed += this.Storyboard_Completed;
            #line default
                break;
            case 35:
            #line 729 "..\..\MainPage.xaml"
                ((global::MovieMaker.Sampler)(target)).Completed += this.Sampler_Completed;
            #line 730 "..\..\MainPage.xaml"
                ((global::MovieMaker.Sampler)(target)).OnProgress += this.Sampler_OnProgress;
            #line default
                break;
            case 36:
            #line 241 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.Overlay_Tapped;
            #line default
                break;
            case 37:
            #line 1035 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.OverlayButtons_Tapped;
            #line default
                break;
            case 38:
            #line 1267 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.OverlayButtons_Tapped;
            #line default
                break;
            case 39:
            #line 1280 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ToolBarAddNewClip_Tapped;
            #line default
                break;
            case 40:
            #line 1293 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.imageBanner_Tapped;
            #line default
                break;
            case 41:
            #line 1311 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.Selector)(target)).SelectionChanged += this.listBoxFilters_SelectionChanged;
            #line default
                break;
            case 42:
            #line 1330 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonPrevBlock_Click;
            #line default
                break;
            case 43:
            #line 1335 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonNextBlock_Click;
            #line default
                break;
            case 44:
            #line 1340 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonPlayPause_Click;
            #line default
                break;
            case 45:
            #line 1374 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonPlayPause_Click;
            #line default
                break;
            case 46:
            #line 1480 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ListboxToolBox_Tapped;
            #line default
                break;
            case 47:
            #line 1605 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonTitleForegroundColor_Tapped;
            #line default
                break;
            case 48:
            #line 1600 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonFontFamilyPicker_Tapped;
            #line default
                break;
            case 49:
            #line 1594 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.Selector)(target)).SelectionChanged += this.FontFamily_SelectionChanged;
            #line default
                break;
            case 50:
            #line 1586 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonTitleBackgroundImage_Tapped;
            #line default
                break;
            case 51:
            #line 1588 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonTitleRemoveImageBg_Click;
            #line default
                break;
            case 52:
            #line 1557 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonTitleBackground_Tapped;
            #line default
                break;
            case 53:
            #line 1580 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonTitleBackground_Tapped;
            #line default
                break;
            case 54:
            #line 1783 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonPrevBlock_Click;
            #line default
                break;
            case 55:
            #line 1812 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonPrevFrame_Click;
            #line default
                break;
            case 56:
            #line 1821 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonNextFrame_Click;
            #line default
                break;
            case 57:
            #line 1852 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonNextBlock_Click;
            #line default
                break;
            case 58:
            #line 1884 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonUndo_Click;
            #line default
                break;
            case 59:
            #line 1888 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonRedo_Click;
            #line default
                break;
            case 60:
            #line 1905 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonPlayPausePreviewVoiceRecord_Tapped;
            #line default
                break;
            case 61:
            #line 1920 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonStopRecording_Tapped;
            #line default
                break;
            case 62:
            #line 1927 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonStartRecording_Tapped;
            #line default
                break;
            case 63:
            #line 1958 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonStillFrameTitleBackground_Click;
            #line default
                break;
            case 64:
            #line 1976 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonImageCropResize_Click;
            #line default
                break;
            case 65:
            #line 2000 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.RangeBase)(target)).ValueChanged += this.SliderDuration_ValueChanged;
            #line default
                break;
            case 66:
            #line 2021 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ToolBarAddNewClip_Tapped;
            #line default
                break;
            case 67:
            #line 2043 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ToolBarAddNewTrack_Tapped;
            #line default
                break;
            case 68:
            #line 2076 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.RangeBase)(target)).ValueChanged += this.SliderVolume_ValueChanged;
            #line default
                break;
            case 69:
            #line 1815 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.IconMute_Click;
            #line default
                break;
            case 70:
            #line 2118 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.TextBlockPageTitle_Tapped;
            #line default
                break;
            case 71:
            #line 2124 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.bgTitle_Tapped;
            #line default
                break;
            case 72:
            #line 2126 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.txtTitleText_Tapped;
            #line default
                break;
            case 73:
            #line 2195 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.media_Tapped;
            #line default
                break;
            case 74:
            #line 2205 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.MediaElement)(target)).MediaOpened += this.Media_MediaOpened;
            
            #line default
            
            #line 2206 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.MediaElement)(target)).MediaEnded += this.Media_MediaEnded;
            
            #line default
            
            #line 2207 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.MediaElement)(target)).MediaFailed += this.Media_MediaFailed;
            
            #line default
            
            #line 2208 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.MediaElement)(target)).CurrentStateChanged += this.Media_CurrentStateChanged;
            
            #line default
            
            #line 2211 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.MediaElement)(target)).RateChanged += this.Media_RateChanged;
            
            #line default
            
            #line 2215 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.media_Tapped;
            #line default
                break;
            case 75:
            #line 2226 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.GridMediaPlayerControls_Tapped;
            #line default
                break;
            case 76:
            #line 2229 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonPlayPause_Click;
            #line default
                break;
            case 77:
            #line 2249 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonPlayPause_Click;
            #line default
                break;
            case 78:
            #line 2253 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonScaleRestore_Tapped;
            #line default
                break;
            case 79:
            #line 2260 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonScaleUniformToFit_Tapped;
            #line default
                break;
            case 80:
            #line 2263 "..\..\MainPage.xaml"
                ((global::Windows.UI.Xaml.UIElement)(target)).Tapped += this.ButtonFullscreen_Tapped;
            #line default
                break;
            case 81:
                ((global::Windows.UI.Xaml.Controls.Primitives.ButtonBase)(target)).Click += this.ButtonStop_Click;
                break;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
