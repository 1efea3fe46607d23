/*
 * Code-behind for the main page's title editor, toolbox buttons, still-image fitting and loading
 * overlay. Choosing a title background goes through the shared fileOpenPicker: the tap handler
 * tags the request with an "Operation" entry in ContinuationData, and when the picker returns,
 * ContinueFileOpenPicker and ContinueFileSavePicker pass the args to the single
 * App_ContinuationEventArgsChanged handler. The font flyout and the command bar work as a pair:
 * opening the picker hides the bar and choosing a font shows it again. exitSamplerElaboration
 * undoes the loading state that sampling sets up, including the samplerIsElaborating flag.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;

using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Xaml.Navigation;

using Windows.Devices.Sensors;
using Windows.Graphics.Display;
using Windows.System.Display;
using Windows.Storage;
using Windows.ApplicationModel.Activation;
using Windows.Storage.AccessCache;
using Windows.Storage.Pickers;
using Windows.Storage.FileProperties;
using Windows.Storage.Streams;
using Windows.Graphics.Imaging;
using Windows.UI.Xaml.Controls;
using System.CodeDom.Compiler;
using Windows.System;

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        #region Event: Title

        /// <summary>
        /// Reconfigures the page's shared picker for images and starts it;
        /// PickSingleFileAndContinue does not return a file, which arrives later through
        /// ContinueFileOpenPicker.
        /// </summary>
        private void ButtonTitleBackgroundImage_Tapped(object sender, TappedRoutedEventArgs e)
        {
            this.fileOpenPicker.CommitButtonText = "Set as Title Background";
            this.fileOpenPicker.ViewMode = PickerViewMode.Thumbnail;
            this.fileOpenPicker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;            
            // The picker object is reused for other requests, so filters left from an earlier use
            // are cleared before these seven are added.
            this.fileOpenPicker.FileTypeFilter.Clear();
            this.fileOpenPicker.FileTypeFilter.Add(".jpg");
            this.fileOpenPicker.FileTypeFilter.Add(".bmp");
            this.fileOpenPicker.FileTypeFilter.Add(".png");
            this.fileOpenPicker.FileTypeFilter.Add(".gif");
            this.fileOpenPicker.FileTypeFilter.Add(".tiff");
            this.fileOpenPicker.FileTypeFilter.Add(".exif");
            this.fileOpenPicker.FileTypeFilter.Add(".ico");
            // This value travels with the continuation args, letting the shared continuation
            // handler tell this request from other picks.
            this.fileOpenPicker.ContinuationData["Operation"] = "SetTitleBackground";
            this.fileOpenPicker.PickSingleFileAndContinue();
        }
        private void FontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = (ListBox)sender;
            ListBoxItem selectedFont = (ListBoxItem)listBox.SelectedItem;
            // Skips a cleared selection and the case where the picker button field is still null.
            if (selectedFont != null && this.ButtonFontFamilyPicker != null)
            {                
                // The same font goes to the title model, the picker button and the preview text so
                // all three stay in step; the button also shows the chosen font's name.
                this.Title.FontFamily = selectedFont.FontFamily;
                this.ButtonFontFamilyPicker.FontFamily = selectedFont.FontFamily;
                this.ButtonFontFamilyPicker.Content = selectedFont.Content;
                this.txtTitleText.FontFamily = selectedFont.FontFamily;   
                this.ButtonFontFamilyPicker.Flyout.Hide();                
                // Brings back the command bar hidden by ButtonFontFamilyPicker_Tapped when the
                // flyout opened.
                this.commandBar.Visibility = Visibility.Visible;                
            }           
        }
        private void ButtonTitleRemoveImageBg_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the title's image also hides its thumbnail and this remove button, which
            // has nothing left to remove.
            this.Title.BackgroundImage = null;
            this.bgTitleThumb.Visibility = Visibility.Collapsed;
            this.ButtonTitleRemoveImageBg.Visibility = Visibility.Collapsed;
        }
        private void txtTitleText_Tapped(object sender, TappedRoutedEventArgs e)
        {
            this.TextBoxTitleText.Focus(FocusState.Programmatic);
            // Marking the tap handled keeps it from bubbling to parent elements once focus has
            // moved to the edit box.
            e.Handled = true;
        }

        #endregion

        #region EventHandler: Filters and title

        private void ButtonFontFamilyPicker_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Hidden while the font flyout is open; FontFamily_SelectionChanged makes it visible
            // again.
            this.commandBar.Visibility = Visibility.Collapsed;
        } 
       
        private void AppBarButtonTools_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UpdateOverlayButtons(sender);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "AppBarButtonSave_Click");
            }
        }
        private async void ButtonImageCropResize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Fits the edited image to the movie's frame: scaled to cover the frame, then its
                // centre cut to the frame's size, so it is not stretched. The result goes to a new
                // temporary file, as the filters do, and the editor shows it.
                var frame = movieMaker.GetComposition().CreateDefaultEncodingProfile().Video;
                // The decoder is used only to read the pixel size; the crop below gets a fresh
                // stream of the same file.
                var decoder = await BitmapDecoder.CreateAsync(await currentImageFile.ToStream());
                // The larger ratio makes the scaled image cover the frame in both directions. For
                // a 1280x720 frame and a 1000x1000 image, scale is max(1.28, 0.72) = 1.28, giving
                // 1280x1280, and the crop starts at x = 0, y = (1280 - 720) / 2 = 280.
                double scale = Math.Max((double)frame.Width / decoder.PixelWidth, (double)frame.Height / decoder.PixelHeight);
                // Rounding up keeps the scaled size at least the frame size, so the offsets in the
                // next line are not negative.
                int scaledWidth = (int)Math.Ceiling(decoder.PixelWidth * scale);
                int scaledHeight = (int)Math.Ceiling(decoder.PixelHeight * scale);
                var fitted = await ImageManipulator.CropAndResize(await currentImageFile.ToStream(), (uint)(scaledWidth - frame.Width) / 2, (uint)(scaledHeight - frame.Height) / 2, frame.Width, frame.Height, scaledWidth, scaledHeight);
                // currentImageFile now points at the fitted copy under a fresh GUID name, so later
                // edits start from it while the source file stays as it was.
                currentImageFile = await movieMaker.TemporaryFolder.CreateFileAsync(Guid.NewGuid() + System.IO.Path.GetExtension(currentImageFile.Name), CreationCollisionOption.ReplaceExisting);
                await ImageManipulator.SaveBitmapAsync(fitted, currentImageFile);
                image.Source = await (await currentImageFile.ToBuffer()).ToImageSource();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonImageCropResize_Click");
            }
        }
        private async void imageBanner_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                // The banner on the start panel advertises the extra content.
                await App.SecureNavigate(typeof(StorePage), null);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "imageBanner_Tapped");
            }
        }
        #endregion

        #region Continuation

      
        /// <summary>
        /// Continues the specified file save picker.
        /// </summary>
        /// <param name="args">The file save picker continuation events.</param>
        public void ContinueFileSavePicker(Windows.ApplicationModel.Activation.FileSavePickerContinuationEventArgs args)
        {
            // Both picker kinds share one handler, with the page as sender.
            this.App_ContinuationEventArgsChanged(this, args);
        }
        /// <summary>
        /// Continues the specified file open picker.
        /// </summary>
        /// <param name="args">The file open picker continuation events.</param>
        public void ContinueFileOpenPicker(Windows.ApplicationModel.Activation.FileOpenPickerContinuationEventArgs args)
        {
            this.App_ContinuationEventArgsChanged(this, args);
        }       

        #endregion

        #region MARK: Sampler

        private void Sampler_OnProgress(object sender, ValueEventArgs<double> e)
        {
            // The reported value is divided by 1.3 and truncated, so 65 shows as "50%" and 100 as
            // "76%".
            double sampleValue = (e.Value / 1.3);
            this.MainLoadingPercentage.Text = ((int)sampleValue).ToString() + "%";
        }

        /// <summary>
        /// Restores the page after sampling: hides the loading panel, empties its text, re-enables
        /// the command bar, the OK button and the duration box, and clears samplerIsElaborating.
        /// </summary>
        private void exitSamplerElaboration()
        {
            try
            {
                this.MainLoadingPanel.Visibility = Visibility.Collapsed;
                this.MainLoadingPercentage.Text = String.Empty;
                this.commandBar.IsEnabled = true;
                this.commandBar.Visibility = Visibility.Visible;
                this.AppBarButtonOk.IsEnabled = true;
                this.samplerIsElaborating = false;
                // With the still frame, image edit or image add tool active, the filter list is
                // kept; for any other tool it is emptied.
                if (this.currentToolboxItem != MovieMaker.Models.ToolBarItemEnum.Still_Frame && this.currentToolboxItem != MovieMaker.Models.ToolBarItemEnum.Image_Edit && this.currentToolboxItem != MovieMaker.Models.ToolBarItemEnum._ImageAdd)
                {
                    // The list box is detached from the collection before the collection is
                    // emptied.
                    this.ListBoxNokiaFilters.ItemsSource = null;
                    this.dataSourceFilters.Clear();
                }

                this.TextBoxImageDuration.IsEnabled = true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "exitSamplerElaboration");
            }
        }

        #endregion
    }
}
