/*
 * Uploads the most recently encoded movie to YouTube with the title, description and tags typed on
 * the page, showing progress in the phone status bar. Navigating here loads the movie and its
 * thumbnail and hooks the hardware back button. Accepting checks the network and purchase usage,
 * builds a fresh client, wires its events and starts the upload under a new cancellation token
 * source. Client events then drive progress, form reset, usage counting and return to the main
 * page. Back, cancel and web-authentication continuation all act through that shared token source.
 */
#pragma warning disable 1591

namespace MovieMaker.Pages.Plugins.Uploader
{
	using System;
	using global::Ralrevia.IAPTools;
	using global::Ralrevia;
	using Windows.ApplicationModel.Background;
    using Windows.ApplicationModel.Core;
    using Windows.ApplicationModel.Activation;
    using Windows.ApplicationModel.DataTransfer;
    using Windows.Foundation;
    using Windows.Foundation.Diagnostics;
    using Windows.Foundation.Collections;
    using Windows.Foundation.Metadata;
    using Windows.Networking.BackgroundTransfer;
    using Windows.Security.Credentials;
    using Windows.Storage;
    using Windows.Storage.AccessCache;
    using Windows.Storage.BulkAccess;
    using Windows.Storage.Pickers;
    using Windows.Storage.Provider;
    using Windows.Storage.Streams;
    using Windows.UI;
    using Windows.UI.Core;
    using Windows.UI.Popups;
    using Windows.UI.ViewManagement;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Automation;
    using Windows.UI.Xaml.Automation.Peers;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Documents;
    using Windows.UI.Xaml.Input;
    using Windows.UI.Xaml.Interop;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Media.Animation;
    using Windows.UI.Xaml.Navigation;
    using System.Linq;
	using System.Threading.Tasks;
    using VideoEffects;
    using System.IO;
    using Windows.Storage.FileProperties;
    using System.Net.NetworkInformation;
    using System.Threading;
	using Windows.Phone.UI.Input;
	using MovieMaker.Engine;

	public sealed partial class YU: Page, IWebAuthenticationContinuable
	{
		StatusBar statusBar = StatusBar.GetForCurrentView();
		YouTubeClient youtubeClient;
		int percK = 1;
		StorageFile movie;
		/// <summary>
		/// Non-null from the start of an upload until it finishes or fails; AbortIfInProgress
		/// treats non-null as "an upload is running".
		/// </summary>
		CancellationTokenSource m_cancelationTokenSource;
		BackgroundUploader bg;
		Progress<UploadOperation> progress;

		public YU()
		{
			this.InitializeComponent();
		}

		void client_Error(object sender, global::Ralrevia.Base.ErrorEventArgs e)
		{
			App.DisplayMessage(e.Exception, "@force");
		}



		protected override async void OnNavigatedTo(NavigationEventArgs e)
		{
			try
			{
				movie = await App.LastEncodedMovie();
				if (movie != null)
				{
					var thumb = await movie.GetThumbnailAsync(ThumbnailMode.SingleItem, (uint)this.ImageThumb.Height);
					ImageThumb.Source = thumb.ToImageSource();
				}
				// Focus is set after a 10 ms delay rather than directly, so it runs after this
				// handler returns.
				Utils.RunDelayedMs(10, delegate () { AppBarButtonAccept.Focus(FocusState.Programmatic); }, false);
				// Paired with the unsubscribe in OnNavigatedFrom so presses on other pages don't
				// reach this handler.
				HardwareButtons.BackPressed += HardwareButtons_BackPressed;
			}
			catch (Exception ex)
			{
				App.DisplayMessage(ex, "OnNavigatedTo");
			}
		}

		protected async override void OnNavigatedFrom(NavigationEventArgs e)
		{
			try
			{
				HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
				if (youtubeClient != null)
				{
					AbortIfInProgress();
				}

				await App.HideStatusBar();
			}
			catch (Exception ex)
			{
				App.DisplayMessage(ex, "OnNavigatedFrom");
			}
		}

		/// <summary>
		/// Counts back presses that only cancelled an upload; reset to zero on each new upload.
		/// </summary>
		int backCounter = 0;
		async void HardwareButtons_BackPressed(object sender, Windows.Phone.UI.Input.BackPressedEventArgs e)
		{
			try
			{
				// Args are null when reached from the cancel button.
				if (e != null)
				{
					e.Handled = true;
				}
				bool stopped;

				// Say the token source is never cleared after cancelling: press 1 and press 2 each
				// re-enable the form and raise the counter to 1 then 2, and press 3 navigates
				// back. If the upload's catch or finish clears the token source first, the next
				// press goes back.
				if ((stopped = AbortIfInProgress()) == true && backCounter < 2)
				{
					AppBarButtonAccept.IsEnabled = true;
					TextDescription.IsEnabled = true;
					TextTitle.IsEnabled = true;
					TextTags.IsEnabled = true;
					await App.HideStatusBar();
					backCounter++;
				}
				else
				{
					Frame.GoBack();
				}
			}
			catch (Exception ex)
			{
				App.DisplayMessage(ex, "HardwareButtons_BackPressed");
			}
		}

		/// <summary>
		/// Returns true whenever a token source exists, even one already cancelled, but calls
		/// Cancel only once. Returns false if anything throws.
		/// </summary>
		private bool AbortIfInProgress()
		{
			try
			{
				bool stopped = false;
				if (m_cancelationTokenSource != null)
				{
					stopped = true;
					if (!m_cancelationTokenSource.IsCancellationRequested)
					{
						if (statusBar != null && statusBar.ProgressIndicator != null)
						{
							statusBar.ProgressIndicator.Text = "Stopping...";
						}
						m_cancelationTokenSource.Cancel();
					}
				}
				if (progress != null)
				{
					progress = null;
				}

				if (bg != null)
				{
					bg = null;
				}
				return stopped;
			}
			catch (Exception ex)
			{
				App.DisplayMessage(ex, "AbortIfInProgress");
				return false;
			}
		}

		async void AppBarButtonAccept_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				this.backCounter = 0;
				if (NetworkInterface.GetIsNetworkAvailable() == false)
				{
					App.DisplayMessage("Network not available, please check your internet connection.", "", "ok");
					return;
				}
				// When usage is refused, returns before any control is disabled or the status bar
				// is shown.
				if (!await App.IAP.CanUseIAP(global::Ralrevia.IAPTools.IAPHelper.ProductId.YouTubeClient, 24, 7, true, false))
				{
					return;
				}
				var title = this.TextTitle.Text.Trim();
				var tags = this.TextTags.Text.Trim();
				var description = this.TextDescription.Text.Trim();

				await statusBar.ShowAsync();
				statusBar.ProgressIndicator.ProgressValue = 0;
				statusBar.ProgressIndicator.Text = "Uploading...";
				await statusBar.ProgressIndicator.ShowAsync();

				await statusBar.ShowAsync();

				this.AppBarButtonAccept.IsEnabled = false;
				this.TextDescription.IsEnabled = false;
				this.TextTitle.IsEnabled = false;
				this.TextTags.IsEnabled = false;

				// Tags are normalized to comma-separated words. For example "  cat   dog " trims
				// to "cat   dog", collapses to "cat dog", then becomes "cat,dog" and splits into
				// two tags. Empty text gives one empty tag.
				while (tags.Contains("  "))
				{
					tags = tags.Replace("  ", " ");
				}
				tags = tags.Trim().Replace(" ", ",");

				var tagsArray = tags.Split(',');

				// The old client is cancelled and unsubscribed so its late events don't update
				// this page.
				if (youtubeClient != null)
				{
					AbortIfInProgress();
					youtubeClient.UploadFinished -= YoutubeClient_UploadFinished;
					youtubeClient.Error -= YoutubeClient_Error;
					youtubeClient.OnProgress -= YoutubeClient_OnProgress;

				}
				youtubeClient = new YouTubeClient();
				youtubeClient.UploadFinished += YoutubeClient_UploadFinished;
				youtubeClient.Error += YoutubeClient_Error;
				youtubeClient.OnProgress += YoutubeClient_OnProgress;
				m_cancelationTokenSource = new CancellationTokenSource();
				await youtubeClient.UploadVideo(movie, true, title, description, tagsArray.ToList(), m_cancelationTokenSource);
			}
			catch (Exception ex)
			{
				// Only the exact TaskCanceledException type, raised by a cancel, is silent. Every
				// failure clears the token source and restores the form.
				if ((ex).GetType() != typeof(TaskCanceledException))
				{
					App.DisplayMessage(ex, "@force");
				}
				m_cancelationTokenSource = null;
				ResetUploadState();
				this.Opacity = 1;
				this.IsHitTestVisible = true;
				this.AppBarButtonAccept.Visibility = Visibility.Visible;
				this.AppBarButtonCancel.Visibility = Visibility.Collapsed;
			}

		}

		/// <summary>
		/// Async void, so callers continue before the status bar finishes hiding.
		/// </summary>
		async void ResetUploadState()
		{
			statusBar.ProgressIndicator.ProgressValue = 0;
			statusBar.ProgressIndicator.Text = "";
			await statusBar.HideAsync();
			this.AppBarButtonAccept.IsEnabled = true;
			this.TextDescription.IsEnabled = true;
			this.TextTitle.IsEnabled = true;
			this.TextTags.IsEnabled = true;
		}

		private async void YoutubeClient_UploadFinished(object sender, ValueEventArgs<bool> e)
		{
			try
			{
				// Handlers use the Dispatcher because client events can arrive off the UI thread.
				await this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, ResetUploadState);
				if (e.Value)
				{
					// Usage and the roaming counter are recorded only when the upload reports
					// success.
					App.IAP.AddUsage(global::Ralrevia.IAPTools.IAPHelper.ProductId.YouTubeClient);
					await statusBar.HideAsync();
					await App.DisplayMessage("Video successfully upladed.", "YouTube", "ok");

					int rcount = 0;
					if (ApplicationData.Current.RoamingSettings.Values.ContainsKey("YTUploadCounter"))
					{
						// The counter is stored as a string, so it is parsed, incremented and
						// written back as text.
						rcount = int.Parse(ApplicationData.Current.RoamingSettings.Values["YTUploadCounter"].ToString());
					}
					ApplicationData.Current.RoamingSettings.Values["YTUploadCounter"] = (rcount + 1).ToString();
					await App.SecureNavigate(typeof(MainPage), null);

				}

			}
			catch (Exception ex)
			{
				App.DisplayMessage(ex, "YoutubeClient_UploadFinished");
			}
			finally {
				// Clearing the token source makes the next back press navigate instead of cancel.
				m_cancelationTokenSource = null; 
			}
		}

		private async void YoutubeClient_OnProgress(object sender, ValueEventArgs<double> e)
		{
			try
			{
				// The client reports 0–100 while the indicator takes 0–1, so 45 becomes 0.45.
				await this.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, delegate () { statusBar.ProgressIndicator.ProgressValue = e.Value / 100; });
			}
			catch (Exception ex)
			{
				App.DisplayMessage(ex, "YoutubeClient_OnProgress");
			}
		}

		/// <summary>
		/// Shows the error and hides the status bar, but leaves the form disabled.
		/// </summary>
		private async void YoutubeClient_Error(object sender, global::Ralrevia.Base.ErrorEventArgs e)
		{
			try
			{

				App.DisplayMessage(e.Exception, "@force");
				await App.HideStatusBar();
			}
			catch (Exception ex)
			{
				App.DisplayMessage(ex, "YoutubeClient_Error");
			}
		}

		/// <summary>
		/// Reuses the back-button logic, so cancelling follows the same counter rules.
		/// </summary>
		private void AppBarButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				try
				{
					HardwareButtons_BackPressed(sender, null);
				}
				catch (Exception ex)
				{
					App.DisplayMessage(ex, "AppBarButtonCancel_Click");
				}
			}
			catch (Exception ex1)
			{
				App.DisplayMessage(ex1, "AppBarButtonCancel_Click");
			}
		}


		private void App_ContinuationEventArgsChanged(object sender, IContinuationActivatedEventArgs e)
		{
			try
			{
				// Only web-authentication continuations are forwarded, and they carry the current
				// token source so a cancel also stops the resumed flow.
				if (e.Kind == ActivationKind.WebAuthenticationBrokerContinuation)
				{
					youtubeClient.ContinueWebAuthentication(e as WebAuthenticationBrokerContinuationEventArgs, m_cancelationTokenSource);
				}
			}
			catch (Exception ex)
			{
				App.DisplayMessage(ex, "@force");
			}

		}


		/// <summary>
		/// Loads the last encoded movie again instead of using the field set on navigation.
		/// </summary>
		async private void AppBarVideoInfo_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				StorageFile mv = await App.LastEncodedMovie();
				string info = await Utils.GetVideoInfos(mv);
				await App.DisplayMessage(info, "File Info", "ok");
			}
			catch (Exception ex)
			{
				App.DisplayMessage(ex, "AppBarVideoInfo_Click");
			}
		}

		/// <summary>
		/// Entry point for the interface, called when the app resumes from the web authentication
		/// broker.
		/// </summary>
		public void ContinueWebAuthentication(WebAuthenticationBrokerContinuationEventArgs args)
		{
			App_ContinuationEventArgsChanged(this, args);
		}

	}
	}

#pragma warning restore 1591
