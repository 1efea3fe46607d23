/*
 * Opens an image for editing, shows it, and builds a row of small previews, one per LumiaFilters
 * value, then re-renders the full image whenever a preview is picked. ShowImageEditor runs on the
 * UI dispatcher. It resets the editing state (Ken Burns checkbox, currentFilter, duration slider),
 * stores the file in currentImageFile and fills dataSourceFilters. listBoxFilters_SelectionChanged
 * depends on currentImageFile having been set there. It maps the picked item's name back to a
 * LumiaFilters value and replaces image.Source with the filtered full image.
 */
using System;
using Windows.Foundation;
using Windows.Foundation.Metadata;
using Windows.Media.Core;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;
using MovieMaker.Models;
using Windows.ApplicationModel.Store;
using Windows.UI.Xaml.Shapes;
using Windows.Phone.UI.Input;
using YouTubeEngine.Services;
using System.Threading.Tasks;
using Windows.UI.Popups;
using Windows.UI.Notifications;
using Windows.ApplicationModel.DataTransfer;
using Windows.Data.Xml.Dom;
using Windows.Graphics.Display;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Windows.Storage.Search;
using Windows.Data.Json;
using Windows.UI.Xaml.Markup;
using Windows.Storage.Streams;
using Ralrevia.Base;
using Windows.System;
using Windows.System.Display;
using Windows.ApplicationModel.Core;
using LorenzRoxSoftware.Audio.MovieMaker;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Graphics.Imaging;
using Windows.System.Profile;
using YouTubeEngine;

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        private async Task ShowImageEditor(Windows.Storage.StorageFile file, double duration, ToolBarItemEnum editType)
        {
            // Everything below touches XAML controls, so it runs through the dispatcher.
            // Exceptions inside the async lambda are handled by its own try/catch rather than
            // reaching the caller.
            await Dispatcher.RunAsync(CoreDispatcherPriority.Normal, async () =>
            {
                try
                {
                    // The startup panel is hidden only the first time an image is opened. After
                    // that the condition is false and the command bar stays as it is.
                    if (PanelStartup.Visibility == Visibility.Visible)
                    {
                        commandBar.ClosedDisplayMode = AppBarClosedDisplayMode.Compact;
                        PanelStartup.Visibility = Visibility.Collapsed;
                    }
                    currentToolboxItem = editType;
                    CheckboxKenBurns.IsChecked = false;
                    currentFilter = LumiaFilters.None;

                    // The slider tops out at 10 here, but the text box keeps the real value. For
                    // example, a duration of 15 sets the slider to 10 and the text to "15".
                    if (duration > 10)
                    {
                        SliderDuration.Value = 10;
                    }
                    else
                    {
                        SliderDuration.Value = duration;
                    }
                    this.TextBoxImageDuration.Text = duration.ToString();
                    currentImageFile = file;
                    dataSourceFilters.Clear();

                    // The whole file is read into a buffer for the on-screen image. The previews
                    // below are built from a separate, smaller copy.
                    var buffer = await file.ToBuffer();
                    {
                        image.Source = await buffer.ToImageSource();
                        ShowImageEditingToolbars();

                        // The save button and the title-background button are shown only for still
                        // frames, and the title background is also skipped on low-RAM devices.
                        if (editType == ToolBarItemEnum.Still_Frame)
                        {
                            AppBarButtonSave.Visibility = Visibility.Visible;
                            if (!Utils.IsLowRamDevice())
                            {
                                ButtonStillFrameTitleBackground.Visibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            ButtonStillFrameTitleBackground.Visibility = Visibility.Collapsed;
                        }

                        // When an existing clip is being edited, only a stored "KenBurns" filter
                        // is restored, by re-checking the checkbox.
                        if (currentClip != null && editType == ToolBarItemEnum.Image_Edit)
                        {
                            string filterName = currentClip.ImageFilter();
                            if (filterName == "KenBurns")
                            {
                                CheckboxKenBurns.IsChecked = true;
                            }
                        }

                        // The image is cropped square and scaled to 75x75, so every preview shares
                        // one base image and matches the size passed to the filter engine.
                        var squareImageFile = await ImageManipulator.SquareImage(await file.ToStream());
                        var imageStream = await ImageManipulator.Resize(squareImageFile, 75, 75);
                        var buffer2 = await imageStream.ToBuffer();

                        var size = new Windows.Foundation.Size(75, 75);
                        foreach (LumiaFilters item in Enum.GetValues(typeof(LumiaFilters)))
                        {
                            string name = item.ToString();
                            // Each filter starts from a fresh clone, so the previews show single
                            // filters rather than an accumulating stack.
                            var bufferImage = await buffer2.Clone();
                            // Names are compared in lower case. "None" skips filtering, so its
                            // preview is the plain thumbnail.
                            if (name.ToLower() != "none")
                            {
                                // SadHip is built from two engine filters in sequence: Antique
                                // first, then LomoHipster applied to Antique's output.
                                if (name.ToLower() == "sadhip")
                                {
                                    bufferImage = await filterEngine.ApplyFilter(bufferImage, size, "Antique");
                                    bufferImage = await filterEngine.ApplyFilter(bufferImage, size, "LomoHipster");
                                }
                                else
                                {
                                    bufferImage = await filterEngine.ApplyFilter(bufferImage, size, name);
                                }
                            }
                            // A null result throws, which skips the remaining filters and the
                            // ItemsSource assignment. The catch then reports the error.
                            if (bufferImage == null)
                            {
                                throw new Exception("filter " + name + " not missing");
                            }
                            dataSourceFilters.Add(new ListBoxFilterItem(await bufferImage.ToImageSource(), name, false));
                        }

                        // The list is bound only once every preview has been added.
                        ListBoxNokiaFilters.ItemsSource = dataSourceFilters;
                    }
                }
                catch (Exception ex)
                {
                    App.DisplayMessage(ex, "ShowImageEditor");
                }
            });
        }
        private async void listBoxFilters_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes that arrive while a render is running are dropped, not queued. The
            // finally block clears busy even on the early returns.
            if (busy) return;
            busy = true;
            try
            {
                if (ListBoxNokiaFilters.SelectedItem == null) return;
                if (currentImageFile == null) return;

                ListBoxFilterItem selectedFilter = (ListBoxFilterItem)ListBoxNokiaFilters.SelectedItem;

                // The selected item's name is matched against the enum names. If nothing matches,
                // currentFilter keeps its previous value.
                foreach (LumiaFilters item in Enum.GetValues(typeof(LumiaFilters)))
                {
                    if (item.ToString() == selectedFilter.Name)
                    {
                        currentFilter = item;
                        break;
                    }
                }

                // Only the item whose name matches the selection shows its marker; every other
                // item is collapsed.
                foreach (ListBoxFilterItem item in ListBoxNokiaFilters.Items)
                {
                    if (item.Name != selectedFilter.Name)
                    {
                        item.Selected = Visibility.Collapsed;
                    }
                    else
                    {
                        item.Selected = Visibility.Visible;
                    }
                }

                // The file is re-read on every selection, so each filter is applied to the
                // original image and not to the last filtered result.
                var imagebuffer = await currentImageFile.ToBuffer();

                var originalSize = await GetOptimalImageSize(imagebuffer);
                if (currentFilter != LumiaFilters.None)
                {
                    imagebuffer = await filterEngine.ApplyFilter(imagebuffer, originalSize, currentFilter.ToString());
                }
                image.Source = await imagebuffer.ToImageSource();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "listBoxFilters_SelectionChanged");
            }
            finally
            {
                busy = false;
            }

        }
    }
}
