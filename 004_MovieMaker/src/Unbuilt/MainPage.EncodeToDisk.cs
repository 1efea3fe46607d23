using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Windows.ApplicationModel.Store;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Playback;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using MovieMaker.EventArgs;
using MovieMaker.Models;
using MovieMaker.Pages;
using Ralrevia.HybridCOntrols;
using VideoEffects;
using MediaElement = Windows.UI.Xaml.Controls.MediaElement;
using DataTemplate = Windows.UI.Xaml.DataTemplate;
using ListBox = Windows.UI.Xaml.Controls.ListBox;
using MediaPlayer = Windows.Media.Playback.MediaPlayer;
using Panel = Windows.UI.Xaml.Controls.Panel;
using Size = Windows.Foundation.Size;
using Clipboard = Windows.ApplicationModel.DataTransfer.Clipboard;
using Extensions = Ralrevia.HybridCOntrols.Extensions;

namespace MovieMaker
{
    /// <summary>
    /// Main page.
    /// </summary>
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        /// <summary>
        ///     Shows the default toolbars.
        /// </summary>
        /// <param name="delayCommandBarVisilibily">if set to <c>true</c> the command bar is shown after a delay.</param>
        private async void ShowDefaultToolbars(bool delayCommandBarVisilibily)
        {
            try
            {
                // Everything is hidden first, so the controls set visible below are the only ones
                // shown.
                HideAll();
                await App.HideStatusBar();
                commandBar.Background = Application.Current.Resources["PhoneAccentBrush"] as SolidColorBrush;
                AppBarButtonAdd.Visibility = Visibility.Visible;
                AppBarButtonOk.Visibility = Visibility.Collapsed;
                AppBarButtonCancel.Visibility = Visibility.Collapsed;
                AppBarButtonShare.Visibility = Visibility.Visible;
                AppBarButtonSave.Visibility = Visibility.Visible;
                AppBarButtonTools.Visibility = Visibility.Visible;
                // When delayed, the command bar appears 3 seconds later. The rest of the toolbar
                // state below is still set right away.
                if (delayCommandBarVisilibily)
                    Utils.RunDelayedMs(3000, () => commandBar.Visibility = Visibility.Visible);
                else
                    commandBar.Visibility = Visibility.Visible;

                AppBarHelp.Visibility = Visibility.Visible;
                AppBarAbout.Visibility = Visibility.Visible;
                AppBarReset.Visibility = Visibility.Visible;
                AppBarLoadProject.Visibility = Visibility.Visible;
                AppBarCleanTemp.Visibility = Visibility.Visible;
                AppBarExtraContent.Visibility = Visibility.Visible;
                ButtonUndo.Visibility= Visibility.Visible;
                ButtonPlayPause.Visibility = Visibility.Visible;
                TextBoxImageDuration.IsEnabled = true;
                // The Share button is already made visible above, so this check does not change
                // what is shown.
                if (!string.IsNullOrEmpty(App.LastEncodedMoviePath))
                    AppBarButtonShare.Visibility = Visibility.Visible;
                VisualStateManager.GoToState(SliderRuler, GUISliderBarStates.ExternalBarShown.ToString(), false);
                commandBar.IsEnabled = true;
                // Resetting the tool item takes the page out of modes such as still frame, so Save
                // goes back to its overlay behaviour.
                currentToolboxItem = ToolBarItemEnum._Undefined;
            }
            catch (Exception ex)
            {
                // This method is async void, so its errors are caught here. Otherwise they would
                // not reach any caller.
                App.DisplayMessage(ex, "ShowDefaultToolbars");
            }
        }

        public MediaTrimmingPreference lastMediaTrimmingPreference;
        public bool lastUseDefaultMediaPath;
        public string lastFileName;

        public async Task GetOutputFileName(string proposedFileName, bool hideBrowse = false)
        {
            var panel = new StackPanel { Margin = new Thickness(15) };
            var tb = new TextBlock { Text = "Audio encoding quality:", Opacity = 0.7, Margin = new Thickness(0, -10, 0, 0) };
            var panel2 = new StackPanel { Margin = new Thickness(0, -30, 0, 0) };
            var btn = new Button {
                IsEnabled = false,
                Content = new TextBlock {
                    Text = "Custom size",
                },
            };
            var btn1 = new Button {
                Content = new TextBlock {
                    Text = "M4A",
                },
            };

            var btn2 = new Button { Content = "Web quality" };

            var txtFileName = new TextBox { Text = proposedFileName };
            var chkDefaultMediaPath = new CheckBox {
                Margin = new Thickness(0, -25, 0, 0),
                IsChecked = Utils.LoadSettings("chkDefaultAudioMediaPath", "0") == "1",
                Content =
                    new TextBlock {
                        TextWrapping = TextWrapping.Wrap,
                        Width = 250,
                        Text = "Check this box to don't see again this dialog and use this settings as default"
                    },
            };
            // The setting is stored as the string "1" or "0", the same form LoadSettings is
            // compared against when the dialog is built.
            chkDefaultMediaPath.Checked += (sender, e) => Utils.SaveSettings("chkDefaultAudioMediaPath", chkDefaultMediaPath.IsChecked!=null&&chkDefaultMediaPath.IsChecked.Value?"1":"0");
            chkDefaultMediaPath.Unchecked += (sender, e) => Utils.SaveSettings("chkDefaultAudioMediaPath", "0");
            var cmbAudioEncodingQuality = new ComboBox();
            var cmbTrimmingPreferences = new ComboBox();
            var panel3 = new StackPanel { Margin = new Thickness(0, -20, 0, 0) };
            bool buttonOkClicked = false;

            // List available quality options in descending order
            foreach (AudioEncodingQuality quality in new[] { AudioEncodingQuality.High, AudioEncodingQuality.Medium, AudioEncodingQuality.Low })
            {
                cmbAudioEncodingQuality.Items.Add(quality);
            }

            cmbAudioEncodingQuality.SelectedIndex = 0;

            foreach (MediaTrimmingPreference preference in new[] { MediaTrimmingPreference.Precise, MediaTrimmingPreference.Fast })
            {
                cmbTrimmingPreferences.Items.Add(preference);
            }

            cmbTrimmingPreferences.SelectedIndex = 0;
            panel.Children.Add(tb);
            panel.Children.Add(btn);
            panel.Children.Add(panel2);
            panel2.Children.Add(btn1);
            panel.Children.Add(txtFileName);
            panel.Children.Add(new TextBlock { Text = "Trimming preference:", Opacity = 0.7, });
            panel.Children.Add(panel3);
            panel3.Children.Add(cmbTrimmingPreferences);
            panel.Children.Add(chkDefaultMediaPath);
            var dialog = new ContentDialog {
                Title = $"Extract .MP3 format from '{currentMediaDisplayNameTextBlock.Text}'",
                Content = panel,
                PrimaryButtonText = "OK",
                SecondaryButtonText = "Cancel",
            };

            // This button sets buttonOkClicked; the dialog's own OK button counts the same. Any
            // other close leaves the flag false, so Closed sets lastFileName to empty.
            btn1.Click += (a, b) => {
                buttonOkClicked = true;
                dialog.Hide();
            };
            btn2.Click += (a, b) => {
			    txtFileName.Text = "";
			    dialog.Hide();
			};
            // Callers read the last* fields after ShowAsync returns. An empty lastFileName means
            // no usable name was chosen. In that case the other last* fields keep their earlier
            // values.
            dialog.Closed += (a, b) => {
                if (!buttonOkClicked && b.Result != ContentDialogResult.Primary)
                {
                    lastFileName = string.Empty;
                    return;
                }

                lastFileName = txtFileName.Text.Trim();

                // The user confirmed but typed only whitespace. lastFileName stays empty and no
                // settings are stored.
                if (lastFileName.Length == 0)
                {
                    return;
                }

                lastAudioEncodingFormat = AudioEncodingFormat.MP3;
                // These casts work because the combo boxes hold only enum values, and each has
                // SelectedIndex 0, so an item is always selected.
                lastAudioEncodingQuality = (AudioEncodingQuality)cmbAudioEncodingQuality.SelectedItem;
                lastMediaTrimmingPreference = (MediaTrimmingPreference)cmbTrimmingPreferences.SelectedItem;
                lastUseDefaultMediaPath = chkDefaultMediaPath.IsChecked != null && chkDefaultMediaPath.IsChecked.Value;
                var extension = ".mp3";
                // The check ignores case, so "Song.MP3" keeps its own extension and "song" becomes
                // "song.mp3".
                if (!lastFileName.ToLower().EndsWith(extension))
                    lastFileName += extension;
                // A length of exactly 4 means the trimmed name was ".mp3" alone, so the base name
                // of proposedFileName is used instead. For example, ".mp3" becomes "clip.mp3" when
                // proposedFileName is "clip".
                if (lastFileName.Length == 4)
                    lastFileName = Path.GetFileName(proposedFileName) + extension;
            };

            await dialog.ShowAsync();
        }
    }
}
