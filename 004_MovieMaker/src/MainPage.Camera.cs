/*
 * Opens the video capture page and builds the filter preview list for an image in the main page's
 * image editor. ShowImageEditor shows the full image, then turns it into one 75x75 square
 * thumbnail. Each filter preview is made from its own copy of that thumbnail, and the previews are
 * collected in dataSourceFilters before being bound to the list box.
 */
using Lumia.Imaging;
using Lumia.Imaging.Artistic;
using Lumia.Imaging.Transforms;
using System;
using Windows.ApplicationModel.Resources.Core;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.Capture;
using Windows.Media.Core;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.SpeechRecognition;
using Windows.Media.SpeechSynthesis;
using Windows.Media.Transcoding;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Text;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using MovieMaker.Pages;
using Windows.Graphics.Display;
using Windows.UI.Notifications;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using MovieMaker.Models;

// Pour en savoir plus sur le modèle d'élément Page vierge, consultez la page http://go.microsoft.com/fwlink/?LinkId=391641

namespace MovieMaker
{
    /// <summary>
    /// Une page vide peut être utilisée seule ou constituer une page de destination au sein d'un frame.
    /// </summary>
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        /// <summary>
        /// Any exception from navigation is reported through App.DisplayMessage, because an async
        /// void method gives no caller a way to catch it.
        /// </summary>
        private async void ShowCameraUI()
        {
            try
            {
                await App.SecureNavigate(typeof(VideoCapturePage), null);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, nameof(ShowCameraUI));
            }
        }
        /// <summary>
        /// Returns true once every preview is bound; any exception is shown to the user and yields
        /// false.
        /// </summary>
        private async Task<bool> ShowImageEditor(ImageStream file)
        {
            try
            {
                // Clears previews left from an earlier image so they don't mix with the new ones.
                dataSourceFilters.Clear();
                IBuffer buffer = await file.ToBuffer();
                IBuffer editBuffer = null;
                image.Source = await buffer.ToImageSource();
                var rand = await ImageManipulator.SquareImage(file);
                var res = await ImageManipulator.Resize(rand, 75, 75);
                // From here on, buffer holds the 75x75 thumbnail, not the full image.
                buffer = await res.ToBuffer();
                foreach (LumiaFilters filter in Enum.GetValues(typeof(LumiaFilters)))
                {
                    string filtername = filter.ToString();
                    // The comparison is lowercased, so any casing of a "none" member is skipped.
                    if (filtername.ToLower() != "none")
                    {
                        // Each filter works on a fresh clone so that effects don't stack on the
                        // shared thumbnail.
                        editBuffer = await buffer.Clone();
                        // The "sadhip" entry skips ApplyFilter and keeps the unfiltered clone.
                        if (filtername.ToLower() != "sadhip")
                            editBuffer = await filterEngine.ApplyFilter(editBuffer, new Windows.Foundation.Size(75, 75), filtername);

                        // A null result stops the whole loop, and the method returns false.
                        if (editBuffer == null)
                            throw new Exception("filter " + filtername + " not missing");
                        dataSourceFilters.Add(new ListBoxFilterItem(await editBuffer.ToImageSource(), filtername, false));
                    }
                }
                ListBoxNokiaFilters.ItemsSource = dataSourceFilters;
                return true;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, nameof(ShowImageEditor));
                return false;
            }
        }

    }
}
