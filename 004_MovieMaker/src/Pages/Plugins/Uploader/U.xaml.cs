/*
 * Runs a page that collects a username, password and description and sends the last encoded movie
 * plus a temporary thumbnail through a CoreClient, showing progress in the status bar. Credentials
 * come back on arrival from roaming settings and the PasswordVault, and an older roaming password
 * is moved into the vault when it is read. The accept handler creates the client, subscribes to
 * its Error and Progress events, and awaits UV. The back button, the cancel button and leaving the
 * page all go through AbortIfInProgress, which is how a running upload is stopped and the inputs
 * are enabled again.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Phone.UI.Input;
using Windows.Security.Credentials;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Telerik.Core;
using Ralrevia.Base;


namespace MovieMaker.Pages.Plugins.Uploader
{
  
    public sealed partial class U 
    {
        /// <summary>
        /// Taken once when the page is built and reused for the progress text and value during an
        /// upload.
        /// </summary>
        private StatusBar statusBar = StatusBar.GetForCurrentView();
        private int percK;
        /// <summary>
        /// Stays null until the first upload starts and is never cleared afterwards, so
        /// AbortIfInProgress reaches Abort on the last client even after its upload has ended.
        /// </summary>
        private CoreClient telerikTaskClient;

        public U()
        {
            this.InitializeComponent();
        }

        private void U_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void client_Error(object sender, ErrorEventArgs e)
        {
            App.DisplayMessage(e.Exception, "@force");
        }

        /// <summary>
        /// Progress handler with perc on a 0–100 scale. The update is queued on the page's
        /// dispatcher because the status bar belongs to the UI.
        /// </summary>
        private async void OnProgress(string msg, double perc)
        {
            try
            {
                await this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                {
                    statusBar.ProgressIndicator.Text = msg;
                    // The progress indicator expects 0–1, so for example 45 becomes 0.45.
                    statusBar.ProgressIndicator.ProgressValue = perc / 100d;
                });
            }
            catch (Exception x)
            {
                App.DisplayMessage(x);
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                HardwareButtons.BackPressed += HardwareButtons_BackPressed;
                this.ImageThumb.Source = App.IGUploaderThumb;

                // The flag is stored as a string, and only "0" (after trimming) means unchecked;
                // any other stored value checks the box.
                if (ApplicationData.Current.RoamingSettings.Values.ContainsKey("IGSavePwd"))
                {
                    CheckBoxSaveAccount.IsChecked = ApplicationData.Current.RoamingSettings.Values["IGSavePwd"].ToString().Trim() == "0" ? false : true;
                }
                else
                {
                    CheckBoxSaveAccount.IsChecked = false;
                }

                if (CheckBoxSaveAccount.IsChecked == true)
                {
                    if (ApplicationData.Current.RoamingSettings.Values.ContainsKey("IGUsr"))
                    {
                        TextUsername.Text = ApplicationData.Current.RoamingSettings.Values["IGUsr"].ToString().Trim();
                    }
                    // This can run with an empty username when no "IGUsr" was saved, and then the
                    // vault lookup usually fails and returns null.
                    string savedPassword = LoadSavedPassword(TextUsername.Text);
                    if (savedPassword != null)
                    {
                        TextPassword.Password = savedPassword;
                    }
                }
                // The 10 ms delay lets the page finish loading before the checkbox takes focus.
                Utils.RunDelayedMs(10, () => CheckBoxSaveAccount.Focus(FocusState.Programmatic), false);
            }
            catch (Exception x) { App.DisplayMessage(x); }
        }

        /// <summary>
        /// A password still kept in roaming settings wins over the vault. When both the username
        /// and that value are non-empty, it is moved into the vault, which also deletes the roaming
        /// copy, so later calls read from the vault. Any failure in the vault lookup yields null
        /// rather than an exception.
        /// </summary>
        private static string LoadSavedPassword(string username)
        {
            var values = ApplicationData.Current.RoamingSettings.Values;
            if (values.ContainsKey("IGPwd"))
            {
                string stored = values["IGPwd"].ToString().Trim();
                if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(stored))
                {
                    SavePassword(username, stored);
                }
                // The roaming value is returned even when it was not moved, for example when the
                // username is empty.
                return stored;
            }
            try
            {
                var credential = new PasswordVault().Retrieve("IGPwd", username);
                credential.RetrievePassword();
                return credential.Password;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Ensures exactly one credential under the "IGPwd" resource, so a saved account replaces
        /// any earlier one instead of piling up.
        /// </summary>
        private static void SavePassword(string username, string password)
        {
            var vault = new PasswordVault();
            try
            {
                // FindAllByResource throws when the resource has no credentials, so the empty
                // catch covers the first save.
                foreach (var old in vault.FindAllByResource("IGPwd")) vault.Remove(old);
            }
            catch (Exception) { }
            vault.Add(new PasswordCredential("IGPwd", username, password));
            // Removing the plain roaming copy leaves the vault as the only store for the password.
            ApplicationData.Current.RoamingSettings.Values.Remove("IGPwd");
        }

       
      
        protected override async void OnNavigatedFrom(NavigationEventArgs e)
        {
            try
            {
                // Leaving the page stops a running upload, so its progress callbacks no longer
                // target this page.
                AbortIfInProgress();

                HardwareButtons.BackPressed -= HardwareButtons_BackPressed;

                await App.HideStatusBar();
            }
            catch (Exception x)
            {
                App.DisplayMessage(x);
            }
        }

        private  async void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            try
            {
                // The event args are null when this is reached from the cancel button. Marking the
                // press handled keeps the system from doing its own back navigation.
                if (e != null) e.Handled = true;
                
                // A false result (no client, a failed Abort or an exception) navigates back. A
                // true result stays on the page and re-enables the inputs that the accept handler
                // disabled.
                if (!AbortIfInProgress())
                {
                    this.Frame.GoBack();
                    
                }
                else
                {
                    AppBarButtonAccept.IsEnabled = true;
                    TextUsername.IsEnabled = true;
                    TextPassword.IsEnabled = true;
                    TextDescription.IsEnabled = true;
                    CheckBoxSaveAccount.IsEnabled = true;

                    await App.HideStatusBar();
                }

            }
            catch (Exception x)
            {
                App.DisplayMessage(x);
            }
        }

        private async void AppBarButtonAccept_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string username = TextUsername.Text.Trim();
                string password = TextPassword.Password.Trim();
                string description = TextDescription.Text.Trim();
                StorageFile image;
                StorageFile video;

                if (string.IsNullOrEmpty(username))
                {
                    App.DisplayMessage("Please type your username.");
                    return;
                }
                if (string.IsNullOrEmpty(password))
                {
                    App.DisplayMessage("Please type your password.");
                    return;
                }

                // At most 30 '#' characters are allowed, so a description with 31 is rejected
                // before anything is sent.
                if (description.Count(x => x == '#') > 30)
                {
                    App.DisplayMessage("Please remove some '#' (max is 30 ;)");
                    return;
                }


                // Everything below runs only when this purchase/usage check returns true.
                // Otherwise the click does nothing more.
                if (await App.IAP.CanUseIAP(global::Ralrevia.IAPTools.IAPHelper.ProductId.InstagramUpload, 3*8, 7, true, false))
                {
                    statusBar.ProgressIndicator.Text = "publishing...";
                    statusBar.ProgressIndicator.ProgressValue = 0;

                    await statusBar.ProgressIndicator.ShowAsync();
                    await statusBar.ShowAsync();

                    // Inputs stay disabled for the whole upload. The back or cancel path enables
                    // them again after an abort.
                    this.AppBarButtonAccept.IsEnabled = false;
                    TextUsername.IsEnabled = false;
                    TextPassword.IsEnabled = false;
                    TextDescription.IsEnabled = false;
                    CheckBoxSaveAccount.IsEnabled = false;
                    
                    // Credentials are saved before the network check, so a checked box stores them
                    // even when the upload never starts.
                    if (CheckBoxSaveAccount.IsChecked == true)
                    {
                        ApplicationData.Current.RoamingSettings.Values["IGUsr"] = username;
                        SavePassword(username, password);
                    }

                    if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                    {
                        App.DisplayMessage("Network not available, please check your internet connection.");
                        return;
                    }

                    // Expects "IGThumb.jpg" already in the temporary folder. If it is missing,
                    // GetFileAsync throws and the catch below shows the error.
                    image = await ApplicationData.Current.TemporaryFolder.GetFileAsync("IGThumb.jpg");
                    video = await App.LastEncodedMovie();

                    telerikTaskClient = new CoreClient();
                    telerikTaskClient.Error += client_Error;
                    telerikTaskClient.Progress += OnProgress;
                    // Error and Progress are attached before UV is awaited, so messages and
                    // progress updates from the whole call reach this page.
                    bool  OK =  await telerikTaskClient.UV(username, password, video, image, description);

                    await App.HideStatusBar();

                    if (OK)
                    {
                        App.IAP.AddUsage(global::Ralrevia.IAPTools.IAPHelper.ProductId.InstagramUpload);


                        int IGEncodeCounter = 0;
                        if (ApplicationData.Current.RoamingSettings.Values.ContainsKey("IGEncodeCounter"))
                        {
                            // The counter is kept as a string, so it is parsed, incremented and
                            // written back; a stored "4" becomes "5".
                            IGEncodeCounter = int.Parse(ApplicationData.Current.RoamingSettings.Values["IGEncodeCounter"].ToString());
                        }
                        ApplicationData.Current.RoamingSettings.Values["IGEncodeCounter"] = (IGEncodeCounter + 1).ToString();
                        


                        await App.DisplayMessage("Video successfully published,", "Instagram");
                    }
                    else
                    {
                        // Shows the client's own LastError when it has one, and otherwise a
                        // generic connection message.
                        await App.DisplayMessage(string.IsNullOrEmpty(telerikTaskClient.LastError) ? "Connection error, please retry later.\r\n\r\nIf the error persists, please try to upload under a stable WiFi connection or with a shorter video." : telerikTaskClient.LastError);
                    }
                    // Both outcomes return to MainPage.
                    await App.SecureNavigate(typeof(MainPage));
                }
            }
            catch (Exception x)
            {
                // A TaskCanceledException skips the friendly message, but the exception itself is
                // still passed on with "@force" on the next line.
                if (x.GetType() != typeof (TaskCanceledException))
                {
                    App.DisplayMessage(((telerikTaskClient == null || string.IsNullOrEmpty(telerikTaskClient.LastError)) ? "Connection error, please retry later.\r\n\r\nIf the problem persists, please try to upload under a stable WiFi connection or with a shorter video." : telerikTaskClient.LastError) + "\r\n\r\n" + x.Message);
                }
                App.DisplayMessage(x, "@force");
            }
            finally
            {
                App.HideStatusBar();
            }
        }

        private void AppBarButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                HardwareButtons_BackPressed(sender,null);
                 
            }
            catch (Exception x)
            {
                App.DisplayMessage(x);
            }
        }

        private void CheckBoxSaveAccount_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ApplicationData.Current.RoamingSettings.Values["IGSavePwd"] = CheckBoxSaveAccount.IsChecked == true ? "1" : "0";
            }
            catch (Exception x)
            {
                App.DisplayMessage(x);
            }
        }


        /// <summary>
        /// Returns false when no client exists or when handling fails. Otherwise it returns
        /// whatever Abort reports and changes the progress text to "Stopping...".
        /// </summary>
        private bool AbortIfInProgress()
        {
            try
            {

                if (telerikTaskClient == null) return false;

                bool OK = telerikTaskClient.Abort();
            
                if (statusBar != null && statusBar.ProgressIndicator != null)
                {
                    statusBar.ProgressIndicator.Text = "Stopping...";
                }
                return OK;
            }
            catch (Exception x)
            {
                App.DisplayMessage(x);
                return false;
            }
        }


        /// <summary>
        /// Reads the last encoded movie, formats its details with Utils.GetVideoInfos and shows
        /// them in a message.
        /// </summary>
        private async void AppBarVideoInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var video = await App.LastEncodedMovie();
                
                string videotInfo = await Utils.GetVideoInfos(video);

                await App.DisplayMessage(videotInfo, "File Info");
            }
            catch (Exception x)
            {
                App.DisplayMessage(x);
            }
        }

     

    }
}
