#define TRACE
#define TRACE_PROCESS_BACKGROUND

using MovieMaker.Models;
using System;
using Ralrevia.Base;
using Ralrevia.IAPTools;
using Windows.Foundation;
using Windows.Media.Editing;
using Windows.Media.Transcoding;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace MovieMaker
{
	public sealed partial class MainPage : Page
	{
		public static int SamplerMaxWidth = 640;
		public static int SamplerMaxHeight = 360;

		private void ShowCommandBar() =>
			this.commandBar.Visibility = Visibility.Visible;

		private static MediaTrimmingPreference SameTrimmingPreference(MediaTrimmingPreference x) =>
			x;

		private static int ClipIndexInComposition(MediaClip x) =>
			x.IndexInComposition();

		private static int AudioTrackIndexInComposition(BackgroundAudioTrack x) =>
			x.IndexInComposition();

		private static DateTimeOffset FileDateCreated(StorageFile x) =>
			x.DateCreated;

		/// <summary>
		/// The detach-audio render's progress; ExportProgressChanged does the work.
		/// </summary>
		private void TranscodeProgressChanged(
			IAsyncOperationWithProgress<TranscodeFailureReason, double> operation,
			double progress) =>
			this.ExportProgressChanged(operation, progress);

		private async void SaveProgressChanged(
			IAsyncOperationWithProgress<TranscodeFailureReason, double> operation,
			double progress)
		{
			try
			{
				await Dispatcher.RunAsync(
					CoreDispatcherPriority.Normal,
					new DispatchedHandler(() =>
					{
						// The status bar or its indicator can be null once the page has gone, and
						// the update is skipped in that case.
						if (this.StatusBar != null
							&& this.StatusBar.ProgressIndicator != null)
						{
							this.StatusBar.ProgressIndicator.ProgressValue =
								progress / 100;
						}

						System.Diagnostics.Debug.Write(progress.ToString() + " - ");
					}));
			}
			catch (Exception ex)
			{
				// Failures are swallowed so that a late progress report cannot end the app; the
				// message is only read.
				string message = ex.Message;
				return;
			}
		}

		private static double ClipVolume(MediaClip x) =>
			x.Volume;

		private void ShowConnected()
		{
			this.ProgressRing1.Visibility = Visibility.Collapsed;
			this.MainLoadingPercentage.Text = "Connected";
		}

		private void VoiceRecordTimer_Tick(object a, EventArgs b)
		{
			this.TextBlockVoiceRecordDuration.Text = Utils.FormatTime(
				this.mic.RecordingDuration,
				true);
		}

		private static TimeSpan ClipStartTime1(MediaClip x) =>
			x.StartTimeInComposition;

		private static TimeSpan ClipStartTime2(MediaClip x) =>
			x.StartTimeInComposition;

		/// <summary>
		/// Both transition predicates compare against transitionClip1, which must be set before
		/// either is used.
		/// </summary>
		private bool IsClipAfterTransition1(MediaClip x) =>
			x.IndexInComposition() > this.transitionClip1.IndexInComposition();

		private static TimeSpan ClipStartTime3(MediaClip x) =>
			x.StartTimeInComposition;

		private static TimeSpan ClipStartTime4(MediaClip x) =>
			x.StartTimeInComposition;

		private static TimeSpan ClipStartTime5(MediaClip x) =>
			x.StartTimeInComposition;

		private bool IsClipAfterTransition2(MediaClip x) =>
			x.IndexInComposition() > this.transitionClip1.IndexInComposition();

		private async void ExportProgressChanged(
			IAsyncOperationWithProgress<TranscodeFailureReason, double> operation,
			double progress)
		{
			// The handler is async void, so an exception thrown here has nowhere to go; it is
			// caught here.
			try
			{
				await Dispatcher.RunAsync(
					CoreDispatcherPriority.Normal,
					new DispatchedHandler(() =>
					{
						// Incoming progress runs 0 to 100 while the indicator takes 0 to 1, so 45
						// becomes 0.45. The value is set on the UI thread because the transcode
						// callback arrives on a worker thread.
						if (this.StatusBar != null
							&& this.StatusBar.ProgressIndicator != null)
						{
							this.StatusBar.ProgressIndicator.ProgressValue =
								progress / 100;
						}
					}));
			}
			catch (Exception ex)
			{
				string message = ex.Message;
				return;
			}
		}

		/// <summary>
		/// Feeds pointer input on one element into a GestureRecognizer and applies only horizontal
		/// translation and scale to it. Positions are read relative to the reference element, so
		/// moving the target does not change the coordinates it receives.
		/// </summary>
		private class ManipulationInputProcessor
		{
			private GestureRecognizer gestureRecognizer;
			private UIElement element;
			private UIElement reference;
			private string FillColor = "fill1";
			private string StrokeColor = "stroke1";
			private TransformGroup cumulativeTransform;
			private MatrixTransform previousTransform;
			private CompositeTransform deltaTransform;

			public ManipulationInputProcessor(
				GestureRecognizer gr,
				UIElement target,
				UIElement referenceframe)
			{
				this.gestureRecognizer = gr;
				this.element = target;
				this.reference = referenceframe;

				// Set the gesture recognizer to handle horizontal translation and scaling.
				gestureRecognizer.GestureSettings =
					GestureSettings.ManipulationTranslateX
					| GestureSettings.ManipulationScale
					| GestureSettings.ManipulationMultipleFingerPanning;

				// Set event handlers for pointer events.
				element.PointerCanceled += OnPointerCanceled;
				element.PointerPressed += OnPointerPressed;
				element.PointerReleased += OnPointerReleased;
				element.PointerMoved += OnPointerMoved;

				// Set event handlers for manipulation action events.
				gestureRecognizer.ManipulationStarted += OnManipulationStarted;
				gestureRecognizer.ManipulationUpdated += OnManipulationUpdated;
				gestureRecognizer.ManipulationCompleted += OnManipulationCompleted;

				// Initialize the transforms that will be used to manipulate the shape.
				InitializeTransforms();
			}

			// Route the pointer pressed event to the gesture recognizer.
			private void OnPointerPressed(object sender, PointerRoutedEventArgs args)
			{
				gestureRecognizer.ProcessDownEvent(args.GetCurrentPoint(reference));
				// Capturing the pointer keeps move and release events arriving after the finger
				// leaves the element's bounds. Without it the recognizer would never get the up
				// event.
				element.CapturePointer(args.Pointer);
				args.Handled = true;
			}

			// Route the pointer released event to the gesture recognizer.
			private void OnPointerReleased(object sender, PointerRoutedEventArgs args)
			{
				gestureRecognizer.ProcessUpEvent(args.GetCurrentPoint(reference));
				args.Handled = true;
			}

			private void OnPointerCanceled(object sender, PointerRoutedEventArgs args)
			{
				// Without completing the gesture, the recognizer keeps waiting on a pointer that
				// will send no more events.
				gestureRecognizer.CompleteGesture();
				args.Handled = true;
			}

			// Route the pointer moved event to the gesture recognizer.
			private void OnPointerMoved(object sender, PointerRoutedEventArgs args)
			{
				//  Point the pointer movement to the reference frame.
				gestureRecognizer.ProcessMoveEvents(args.GetIntermediatePoints(reference));
				args.Handled = true;
			}

			// Initialize the cumulative and delta transforms.
			// The transforms within a TransformGroup are processed starting with the first transform in the Children collection
			// and ending with the last one. Therefore, the dynamic delta transform needs to go after the constant previous transform.
			// By having a CompositeTransform as the last transform, all of the other transform types can be expressed in it.
			public void InitializeTransforms()
			{
				cumulativeTransform = new TransformGroup();
				deltaTransform = new CompositeTransform();
				this.previousTransform = new MatrixTransform() { Matrix = Matrix.Identity };

				// Set up the cumulative transform to receive the manipulation events.
				cumulativeTransform.Children.Add(previousTransform);
				cumulativeTransform.Children.Add(deltaTransform);

				// Set the transform of the shape as the cumulative transform.
				element.RenderTransform = cumulativeTransform;
			}

			private void OnManipulationStarted(
				object sender,
				ManipulationStartedEventArgs e) { }

			// Handle a manipulation update for the shape by applying horizontal scaling and a translation.
			private void OnManipulationUpdated(
				object sender,
				ManipulationUpdatedEventArgs e)
			{
				// Capture a snapshot of the current cumulative matrix and reset the delta transform values.
				// In this way, any duration of elapsed time is taken into account.
				previousTransform.Matrix = cumulativeTransform.Value;

				// Only CenterX is used, so scaling is anchored at the gesture's horizontal
				// position and the vertical axis is left alone.
				Windows.Foundation.Point center = new Windows.Foundation.Point(
					e.Position.X,
					e.Position.Y);
				deltaTransform.CenterX = center.X;

				// Delta.Scale is the change since the last update and not the total. The previous
				// matrix already holds the earlier scale, so 1.1 twice gives 1.21.
				deltaTransform.ScaleX = e.Delta.Scale;

				// Update the delta transform according to the manipulation data.
				deltaTransform.TranslateX = e.Delta.Translation.X;
			}

			private void OnManipulationCompleted(
				object sender,
				ManipulationCompletedEventArgs e) { }
		}

		private async void movieMaker_OnProgress(object sender, ValueEventArgs<double> e)
		{
			try
			{
				// Checked before dispatching so that no work is queued when there is no status bar
				// to update.
				if (this.StatusBar == null)
				{
					return;
				}

				await this.Dispatcher.RunAsync(
					CoreDispatcherPriority.Normal,
					new DispatchedHandler(() =>
					{
						// A value of 100 or more means all frames are written but the file is not
						// yet closed, so the text changes before the bar reaches full.
						if (e.Value >= 100)
						{
							this.StatusBar.ProgressIndicator.Text =
								"Finalyzing...";
						}

						this.StatusBar.ProgressIndicator.ProgressValue =
							e.Value / 100;
					}));
			}
			catch (Exception ex)
			{
				App.DisplayMessage(ex, "movieMaker_OnProgress");
			}
		}

		protected override async void OnNavigatedTo(NavigationEventArgs e)
		{
			// Each stage sets step, and the error message carries it so a failure can be placed in
			// one of the stages 0 to 4.
			int step = 0;

			try
			{
				HardwareButtons.BackPressed += this.HardwareButtons_BackPressed;

				// Clearing the back stack makes this the root page, so Back cannot return to a
				// page shown earlier.
				this.Frame.BackStack.Clear();
				await App.HideStatusBar();

				this.currentToolboxItem =
					ToolBarItemEnum._Undefined;

				App.FlagU2YT = false;
				App.FlagU2IG = false;

				// Last-project recovery is offered only while nothing is loaded, so it cannot
				// replace work already open.
				if (this.movieMaker.Clips.Count == 0)
				{
					if (await this.movieMaker.LastSavedUndoExists())
					{
						this.AppBarContinueLastProject
							.IsEnabled = true;
					}
				}

				AzureHelper azureHelper = new AzureHelper();
				await azureHelper.CheckFirstAppUsage();

				this.DisableScreenAutoPowerOff(true);

				if (!this.movieMaker.IsEmpty)
				{
					this.ShowDefaultToolbars(true, false);
					this.commandBar.IsEnabled = true;

					// Undo is dimmed at level 1 or lower and redo at the maximum level; both stay
					// enabled and only their opacity changes.
					this.ButtonUndo.Opacity =
						this.movieMaker.CurrentUndoLevel <= 1 ?
						0.3 : 1.0;

					this.ButtonRedo.Opacity =
						this.movieMaker.CurrentUndoLevel >= this.movieMaker.MaxUndoLevel ?
							0.3 : 1.0;
				}

				step = 1;

				// Purchase state is created once per app run. The early-adopter checks run only on
				// that first creation.
				if (App.IAP == null)
				{
					App.IAP = new IAPHelper();
					await App.IAP.IsEarlyAdopterAsync();
					await App.IAP.IsEarlyAdopter2Async();
				}

				step = 2;

				// When a launch request is handled, the rest of the setup is skipped.
				if (await this.HandleLaunchers())
				{
					return;
				}

				// A player with no source but with clips means it was released while away, so the
				// stream is rebuilt and the toolbox is reset to its top-level items.
				if (this.mediaPlayer.Source == null
					&& this.movieMaker.Clips.Count > 0)
				{
					this.ToolBoxcategoryOpened = false;

					this.ListboxToolBox.ItemsSource =
						this.dataSourceToolbarItems;

					this.movieMaker.ResetStreamSource();
				}

				step = 3;
				// Coming back from the zoom/rotate page leaves the toolbox category open and shows
				// only OK and Cancel, and skips resetting the selection.
				if (e.Parameter != null
					&& e.Parameter.ToString() == "ZoomRotatePage")
				{
					this.ToolBoxcategoryOpened = true;
					this.UpdateToolbar(this.mediaPlayer.Position);

					this.ShowOkCancelAppButtonsOnly(
						false,
						Symbol.Cancel);
					return;
				}

				step = 4;
				// With an empty toolbox, setting index 0 would fail, so the selection is left
				// unchanged.
				if (this.ListboxToolBox != null
					&& this.ListboxToolBox.Items.Count > 0)
				{
					this.ListboxToolBox.SelectedIndex = 0;

					this.ListboxToolBox.ScrollIntoView(
						this.ListboxToolBox.Items[0],
						ScrollIntoViewAlignment.Leading);
				}
			}
			catch (Exception ex)
			{
				App.DisplayMessage(
					ex,
					"Main.OnNavigatedTo() " + step);
			}
		}
	}
}
