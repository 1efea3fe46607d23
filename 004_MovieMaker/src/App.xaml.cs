/*
 * Hosts the application object: it builds or reuses the root Frame, navigates it to MainPage on
 * launch, protocol, file, share-target and continuation activation, and saves and restores session
 * state through SuspensionManager. Static fields carry state between pages, such as the movie
 * engine, the selected clip and audio track, the playback position and the activation arguments
 * stored just before MainPage.HandleLaunchers is called. Static helpers marshal message boxes and
 * navigation onto the UI dispatcher, show ok/cancel and text-input dialogs, and hide the status
 * bar. Exception reports go through DisplayMessage(Exception, ...), which shows a dialog only
 * while a debugger is attached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using MovieMaker.Common;
using Windows.Storage;
using System.Runtime.CompilerServices;
using Microsoft.WindowsAzure.MobileServices;
using Windows.UI.Popups;

namespace MovieMaker
{
	public sealed partial class App : Application
	{
        /// <summary>
        /// Replaced by a new instance on every OnActivated call, so it only serves the activation
        /// that created it.
        /// </summary>
        private ContinuationManager continuationManager;
		
		public static MovieMakerEngine movieMaker = null;

		public static Windows.Media.Editing.MediaClip currentClip = null;
		private static TimeSpan _currentPosition;
		public static Windows.Media.Editing.BackgroundAudioTrack currentTrack = null;

		public static bool IsClipBarSelected = true;

		public static MovieMaker.Models.ExtraContentModel currentExtraContent = null;

		public static bool JustAddedMedia = false;
		public static bool flagReplaceMedia = false;

		public static global::Ralrevia.IAPTools.IAPHelper IAP = null;

		public static bool FlagU2YT = false;
		public static bool FlagU2IG = false;
		public static string LastEncodedMoviePath = "";
		public static ImageSource IGUploaderThumb = null;
        public static bool KeepTracksSynched = false; 
		// The app's name, as its folders in the Music and Pictures libraries are named (MainPage.OkCancelFileDialog).
		public static string appName = "MovieMaker";

		public static Dictionary<string, ImageSource> waveformImages = new Dictionary<string, ImageSource>();
		
        /// <summary>
        /// Static wrapper around _currentPosition, shared by every page of the app.
        /// </summary>
        public static TimeSpan currentPosition
        {
            get { return _currentPosition; }
            set 
            {
                _currentPosition = value; 
            }
        }

		public static ProtocolActivatedEventArgs protocolActivatedEventArgs = null;

		public static FileActivatedEventArgs fileActivated = null;

		public static ShareTargetActivatedEventArgs shareTargetActivated = null;

		/// <summary>
		/// Null when the window's content is not a Frame, for example before CreateRootFrame or
		/// GetCurrentFrame has set it.
		/// </summary>
		public static Frame RootFrame
		{
			get
			{
				return Window.Current.Content as Frame;
			}
		}

        /// <summary>
        /// Resolves LastEncodedMoviePath to a StorageFile. It returns null when the path is empty,
        /// and also when the lookup throws (missing file, no access), after reporting the exception
        /// through DisplayMessage.
        /// </summary>
        public static async Task<StorageFile> LastEncodedMovie()
        {
            try
            {
                if (!string.IsNullOrEmpty(App.LastEncodedMoviePath))
                {
					StorageFile fileToplay = await Windows.Storage.StorageFile.GetFileFromPathAsync(App.LastEncodedMoviePath);
                    return fileToplay;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "LastEncodedMovie");
                return null;
            }
        }

        /// <summary>
        /// Hooks the lifecycle events that drive SuspensionManager and the handler that reports
        /// unhandled exceptions. The dark theme is set before any window content exists.
        /// </summary>
        public App()
        {
            System.Diagnostics.Debug.WriteLine("App()");

			this.InitializeComponent();
            this.Suspending += OnSuspending;
            this.Resuming += OnResuming;
            this.RequestedTheme = ApplicationTheme.Dark;
			
			this.UnhandledException += App_UnhandledException;
        }

		/// <summary>
		/// Reuses the Frame already in the window, or creates one with the first app language and a
		/// navigation-failure handler. Unlike GetCurrentFrame, a frame made here is not registered
		/// with SuspensionManager.
		/// </summary>
		Frame CreateRootFrame()
		{
			Frame rootFrame = Window.Current.Content as Frame;

			// Do not repeat app initialization when the Window already has content,
			// Just ensure that the window is active
			if (rootFrame == null)
			{
				// Create a Frame to act as the navigation context and navigate to the first page
				rootFrame = new Frame();

				rootFrame.Language = Windows.Globalization.ApplicationLanguages.Languages[0];

				rootFrame.NavigationFailed += OnNavigationFailed;

				// Place the frame in the current Window
				Window.Current.Content = rootFrame;
			}

			return rootFrame;
		}

		/// <summary>
		/// Restores saved state first, so a restored navigation stack is in place before the frame
		/// navigates to MainPage with the launch arguments.
		/// </summary>
		protected override async void OnLaunched(LaunchActivatedEventArgs e)
		{
			Frame rootFrame = CreateRootFrame();

			await RestoreStatusAsync(e.PreviousExecutionState);

			try
			{
				rootFrame.Navigate(typeof(MainPage), e.Arguments);

				Window.Current.Activate();
			}
			catch (Exception ex)
			{
				DisplayMessage(ex, "OnLaunched");
			}
		}

		/// <summary>
		/// Handles activations other than a normal launch. After state is restored, MainPage is
		/// created only if the frame is still empty, with the whole activation argument as
		/// parameter; protocol activations then go to OnProtocolActivated, and continuation
		/// activations go to the ContinuationManager.
		/// </summary>
		protected async override void OnActivated(IActivatedEventArgs e)
		{
			int step = 0;

			try
			{
				base.OnActivated(e);

				continuationManager = new ContinuationManager();

				Frame rootFrame = CreateRootFrame();

				await RestoreStatusAsync(e.PreviousExecutionState);

				if (rootFrame.Content == null)
				{
					// When the navigation stack isn't restored navigate to the first page,
					// configuring the new page by passing required information as a navigation
					// parameter
					rootFrame.Navigate(typeof(MainPage), e);
				}

				if (e.Kind == ActivationKind.Protocol)
				{
					OnProtocolActivated((ProtocolActivatedEventArgs)e);
				}
				else
				{
					var continuationEventArgs = e as IContinuationActivatedEventArgs;
					if (continuationEventArgs != null)
					{
						// Call ContinuationManager to handle continuation activation
						continuationManager.Continue(continuationEventArgs);
					}
				}

				// Ensure the current window is active
				Window.Current.Activate();
			}
			catch (Exception ex)
			{
				DisplayMessage(ex, "OnActivated " + step.ToString());
			}
		}

		/// <summary>
		/// Session state is restored only when the previous run was Terminated; after a normal
		/// close or a first run the app starts clean. A failed restore is treated as if no state
		/// had been saved.
		/// </summary>
		private async Task RestoreStatusAsync(ApplicationExecutionState previousExecutionState)
		{
			if (previousExecutionState == ApplicationExecutionState.Terminated)
			{
				try
				{
					//Restore the saved session state only when appropriate
					await SuspensionManager.RestoreAsync();
				}
				catch (SuspensionManagerException)
				{
					//Something went wrong restoring state.
					//Assume there is no state and continue
				}
			}
		}

		/// <summary>
		/// The arguments are stored in a static field before MainPage exists or is called, so
		/// HandleLaunchers runs with them already set. An explicit navigation failure is turned
		/// into an exception and reported rather than left to a null page.
		/// </summary>
		private void OnProtocolActivated(ProtocolActivatedEventArgs e)
		{
			try
			{
				protocolActivatedEventArgs = e;

				Frame rootFrame = GetCurrentFrame();

				if (rootFrame.Content == null)
				{
					if (!rootFrame.Navigate(typeof(MainPage)))
					{
						throw new Exception("Failed to create initial page");
					}
				}

				// The MainPage on screen handles the launch, as in OnFileActivated.
				(rootFrame.Content as MainPage).HandleLaunchers();

				// Ensure the current window is active
				Window.Current.Activate();
			}
			catch (Exception ex)
			{
				App.DisplayMessage(ex, "OnProtocolActivated");
			}
		}

		/// <summary>
		/// Follows the same order as OnProtocolActivated: store the activation in a static field,
		/// make sure MainPage is on the frame, then let the page handle it.
		/// </summary>
		protected override void OnFileActivated(FileActivatedEventArgs e)
		{
			try
			{
				fileActivated = e;

				Frame rootFrame = GetCurrentFrame();

				if (rootFrame.Content == null)
				{
					if (!rootFrame.Navigate(typeof(MainPage)))
					{
						throw new Exception("Failed to create initial page");
					}
				}

				MainPage m = rootFrame.Content as MainPage;
				m.HandleLaunchers();

				// Ensure the current window is active
				Window.Current.Activate();
			}
			catch (Exception ex)
			{
				App.DisplayMessage(ex, "OnFileActivated");
			}
		}

        /// <summary>
        /// Invoked when Navigation to a certain page fails
        /// </summary>
        /// <param name="sender">The Frame which failed navigation</param>
        /// <param name="e">Details about the navigation failure</param>
        private void OnNavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Reporting is wrapped so that an error in the report itself cannot escape the
            // navigation event.
            try
            {
                DisplayMessage(e.Exception, "OnNavigationFailed");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Invoked when application execution is being suspended.  Application state is saved
        /// without knowing whether the application will be terminated or resumed with the contents
        /// of memory still intact.
        /// </summary>
        /// <param name="sender">The source of the suspend request.</param>
        /// <param name="e">Details about the suspend request.</param>
        private async void OnSuspending(object sender, SuspendingEventArgs e)
        {
            // The deferral keeps the app from being suspended until SaveAsync has finished writing
            // the session state.
            var deferral = e.SuspendingOperation.GetDeferral();
            try
            {
                await SuspensionManager.SaveAsync();
                deferral.Complete();
            }
            catch (Exception) { }
        }

		/// <summary>
		/// Reloads the saved session state when the app comes back from suspension.
		/// </summary>
		private async void OnResuming(object sender, object e)
		{
			try
			{
				await SuspensionManager.RestoreAsync();
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Chooses between the two DisplayMessage overloads: the string overload shows the error's
		/// message with an "ok" button, the other reports the exception by function name.
		/// </summary>
		public static void Base_Error(object sender, global::Ralrevia.Base.ErrorEventArgs e)
		{
			try
			{
				if (e.GetType() == typeof(global::Ralrevia.IAPTools.IAPHelper))
				{
					DisplayMessage(e.Message, e.Function, "ok");
				}
				else
				{
					DisplayMessage(e.Exception, e.Function);
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Only reports the exception and does not set Handled, so the runtime's normal handling
		/// continues.
		/// </summary>
		private void App_UnhandledException(object sender, Windows.UI.Xaml.UnhandledExceptionEventArgs e)
		{
			if (Debugger.IsAttached)
			{
				DisplayMessage(e.Exception, "App_UnhandledException");
			}
		}

		private void rootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
		{
		}

		/// <summary>
		/// Stores the share arguments and makes sure MainPage is on the frame; unlike file and
		/// protocol activation, HandleLaunchers is not called here.
		/// </summary>
		protected override void OnShareTargetActivated(ShareTargetActivatedEventArgs args)
		{
			try
			{
				shareTargetActivated = args;
				Frame rootFrame = GetCurrentFrame();

				if (rootFrame.Content == null)
				{
					if (!rootFrame.Navigate(typeof(MainPage)))
					{
						throw new Exception("Failed to create initial page");
					}
				}

				// Ensure the current window is active
				Window.Current.Activate();
			}
			catch (Exception ex)
			{
				App.DisplayMessage(ex, "OnShareTargetActivated");
			}
		}

        /// <summary>
        /// Shows a message box on the dispatcher of the current window's content, so it can be
        /// called from any thread. Errors while dispatching or showing the dialog are swallowed, so
        /// a failed message never throws into the caller.
        /// </summary>
        public static async Task DisplayMessage(string message, string title = "", string commandText = "ok")
		{
            DispatchedHandler a = async () =>
            {
                try
                {
                    MessageDialog messageBox = new MessageDialog(message, title);
                    messageBox.Commands.Add(new UICommand(commandText));
                    await messageBox.ShowAsync();
                }
                catch (Exception)
                {
                }
            };
            try
            {
                await Windows.UI.Xaml.Window.Current.Content.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, a);
            }
            catch (Exception)
            {
            }
		}

        /// <summary>
        /// Same as the overload above, but uses the given page's dispatcher instead of the current
        /// window's.
        /// </summary>
        public static async Task DisplayMessage(Page page, string message, string title = "", string commandText = "ok")
        {
            DispatchedHandler a = async () =>
            {
                try
                {

                    MessageDialog messageBox = new MessageDialog(message, title);
                    messageBox.Commands.Add(new UICommand(commandText));
                    await messageBox.ShowAsync();
                }
                catch (Exception)
                {
                }
            };
            try
            {
                await page.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, a);
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// Clears the progress indicator's text and value before hiding the indicator and then the
		/// status bar, so the next time it is shown it starts blank. A null status bar means there
		/// is nothing to hide.
		/// </summary>
		public static async Task HideStatusBar()
		{
			try
			{
				Windows.UI.ViewManagement.StatusBar a = Windows.UI.ViewManagement.StatusBar.GetForCurrentView();
				if (a != null)
				{
					a.ProgressIndicator.Text = string.Empty;
					a.ProgressIndicator.ProgressValue = 0;
					await a.ProgressIndicator.HideAsync();
					await a.HideAsync();
				}
			}
			catch (Exception ex)
			{
				DisplayMessage(ex, "HideStatusBar");
			}
		}

		public static void DisplayMessage(Exception ex, [CallerMemberName] string function = "")
		{
			if (Debugger.IsAttached && function != "@force")
			{
				DisplayMessage(ex.Message, function);
			}
		}

		/// <summary>
		/// Like CreateRootFrame, but a new frame is also registered with SuspensionManager as
		/// "AppFrame" so its navigation state is saved and restored. With createIfNull false and no
		/// frame present it returns null. If anything fails, it falls back to whatever Frame the
		/// window holds, which may be null.
		/// </summary>
		private Frame GetCurrentFrame(bool createIfNull = true)
		{
			try
			{
				Frame rootFrame = Window.Current.Content as Frame;

				// Do not repeat app initialization when the Window already has content,
				// Just ensure that the window is active
				if (rootFrame == null)
				{
					if (createIfNull)
					{
						// Create a Frame to act as the navigation context and navigate to the first page
						rootFrame = new Frame();

						rootFrame.Language = Windows.Globalization.ApplicationLanguages.Languages[0];

						rootFrame.NavigationFailed += OnNavigationFailed;
						SuspensionManager.RegisterFrame(rootFrame, "AppFrame");

						Window.Current.Content = rootFrame;
					}
					else
					{
						return null;
					}
				}

				return rootFrame;
			}
			catch (Exception ex)
			{
				DisplayMessage(ex, "GetCurrentFrame");
				return Window.Current.Content as Frame;
			}
		}

        /// <summary>
        /// Maps the dialog result so that callers see two outcomes by default: for example,
        /// dismissing with the back button gives None, which becomes Secondary (cancel) unless
        /// retNoneIfBackPress is true. An exception also counts as Secondary.
        /// </summary>
        public static async Task<ContentDialogResult> OkCancelDialog(string message, string title = "", string okCaption = "ok", string cancelCaption = "cancel", bool retNoneIfBackPress = false)
        {
            try
            {
                ContentDialog dialog = new ContentDialog();

                dialog.Content = new TextBlock() { Text = message, TextWrapping = TextWrapping.Wrap };
                dialog.Title = title;
                dialog.PrimaryButtonText = okCaption;
                dialog.SecondaryButtonText = cancelCaption;

                var result = await dialog.ShowAsync();
                if (result == ContentDialogResult.None && retNoneIfBackPress == false)
                    result = ContentDialogResult.Secondary;

                return result;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "OkCancelDialog"); 
                
                return ContentDialogResult.Secondary;
            }
        }

        /// <summary>
        /// Builds a dialog with a label, a text box and ok/cancel buttons. The typed text is
        /// returned only when ok was pressed; cancel, the back button or any other close clears the
        /// box so an empty string is returned, and an exception returns defaultValue.
        /// </summary>
        public static async Task<string> InputBox(string message, string defaultValue = "", InputScopeNameValue scope = InputScopeNameValue.AlphanumericFullWidth)
        {
            try
            {
				ContentDialog dialog = new ContentDialog();

				StackPanel stackPanel = new StackPanel();
				stackPanel.Orientation = Orientation.Horizontal;

				TextBlock msg = new TextBlock();
				msg.FontSize = 20;
				msg.Margin = new Thickness(10);
				msg.Text = message;
				stackPanel.Children.Add(msg);

				bool buttonOkClicked = false;
				TextBox txtBox = new TextBox();
				txtBox.Text = defaultValue.ToString();
				txtBox.Margin = new Thickness(10);
				InputScope inputScope = new InputScope();
				inputScope.Names.Add(new InputScopeName(scope));
				txtBox.InputScope = inputScope;
				stackPanel.Children.Add(txtBox);
            
				//button ok
				StackPanel stack = new StackPanel();
				stack.Orientation = Orientation.Vertical; 
				Button buttonOk = new Button();
				buttonOk.Content = "ok";
				buttonOk.Margin = new Thickness(10);
				buttonOk.Click += (a, b) =>
					{
						buttonOkClicked = true;
						dialog.Hide();	 
				   };
				stack.Children.Add(buttonOk);
				stackPanel.Children.Add(stack);

				Button buttonCancel = new Button();
				buttonCancel.Content = "Cancel";
				buttonCancel.Margin = new Thickness(10);
				buttonCancel.Click += (a, b) =>
					{
						 txtBox.Text = string.Empty; 
						dialog.Hide();
					};
				stack.Children.Add(buttonCancel);

				// Runs on every close, so closing without pressing ok empties the text just as
				// cancel does.
				dialog.Closed += (AudioEncodingFormat, b) =>
				 {
					 if (buttonOkClicked == false)
						 txtBox.Text = string.Empty;
				 };
				dialog.Content = stackPanel;

				await dialog.ShowAsync();

				return txtBox.Text;

            }
            catch (Exception ex)
            {
                DisplayMessage(ex, "InputBox");
                return defaultValue;
            }
        }

		/// <summary>
		/// Takes the 10 characters after the "HRESULT - " marker, for example "HRESULT - 0x80070005
		/// ..." gives "0x80070005". With no marker it returns an empty string; with fewer than 10
		/// characters after the marker Substring throws.
		/// </summary>
		private string GetHresultFromErrorMessage(ExceptionRoutedEventArgs e)
		{
			string hresult = string.Empty;
			string marker = "HRESULT - ";
			int index = e.ErrorMessage.IndexOf(marker, StringComparison.Ordinal);
			if (index != -1)
			{
				hresult = e.ErrorMessage.Substring(index + marker.Length, 10);
			}
			return hresult;
		}

		/// <summary>
		/// Navigates the root frame on the current window's dispatcher so it works from background
		/// threads. Exceptions thrown by Navigate are swallowed, while a failure to dispatch still
		/// reaches the caller.
		/// </summary>
		public static async Task SecureNavigate(Type sourcePageType, object parameter = null)
		{
			DispatchedHandler d = async () =>
			{
				try
				{
					App.RootFrame.Navigate(sourcePageType, parameter);
				}
				catch (Exception)
				{
				}
			};

			await Window.Current.Content.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, d);
		}
	}
}
