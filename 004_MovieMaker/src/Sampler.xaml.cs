using System;
using System.Collections.Generic;
using Windows.Graphics.Imaging;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Controls;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage;
using Windows.Storage.Streams;

namespace MovieMaker
{
	/// <summary>
	/// Generates samples of transitions
	/// </summary>
	public sealed partial class Sampler : UserControl
	{
		public enum TransitionsDynamic
		{
			FadeIn,
			FadeOut,
			Fade,
			CrossFade,
			SlideLeft,
			SlideRight,
			SlideTop,
			SlideBottom,
			Stripes,
			Twist,
			Fold,
			RotateZoom
		}

		public enum TransitionsStatic
		{
			FadeIn,
			FadeOut,
			Fade,
			CrossFade,
			SlideLeft,
			SlideRight,
			SlideTop,
			SlideBottom,
			Stripes,
			Twist,
			Fold,
			RotateZoom
		}

		public enum SampleTypes
		{
			Undefined,
			SingleClipStart,
			SingleClipEnd,
			Clip2Clip,
			KenBurns
		}

		private const int TRANSITION_DURATION_MS = 1000;
		private const int TRANSITION_FPS = 15;

		private const int TICKER_DURATION_MS = 33;

		private Storyboard selectedStoryboard;
		private SampleTypes sampleType;

		private Color defaultBgColor = Colors.Black;

		private bool isDynamicTransition = true;
		private int frameCounter = 0;
		private int totalFrames;

		private List<ImageStream> clip1Frames = null;
		private List<ImageStream> clip2Frames = null;

		// Used to control the frame-start to frame-end of each transition
		private Storyboard sbTicker = new Storyboard()
		{
			BeginTime = TimeSpan.Zero,
			Duration = TimeSpan.FromMilliseconds(TICKER_DURATION_MS)
		};

		public bool Aborted { get; set; }

		public event EventHandler Completed;

		public event EventHandler<ValueEventArgs<double>> OnProgress;

		private uint scaledWidth;
		private uint scaledHeight;

		public List<StorageFile> Frames = new List<StorageFile>();

		/// <summary>
		/// A single encode buffer reused for every captured frame.
		/// </summary>
		private InMemoryRandomAccessStream stream = new InMemoryRandomAccessStream();

		public Sampler()
		{
			this.InitializeComponent();

			sbTicker.Completed += sbTicker_Completed;
		}

		#region Main - Private common methods

		/// <summary>
		/// Initialize a static or dynamic transition.
		/// </summary>
		private void InitTransition(ImageStream img1, ImageStream img2 = null, Brush backgroundColor = null)
		{
			try
			{
				// Every start clears the previous run's frame list and any queued clip frames.
				// Frames is cleared without deleting files, so callers must take the files before
				// starting again.
				Aborted = false;
				frameCounter = 0;
				Frames.Clear();

				if (clip1Frames != null)
					clip1Frames.Clear();

				if (clip2Frames != null)
					clip2Frames.Clear();
				
				// The ticker is stopped so a run still in progress cannot tick into the new one.
				sbTicker.Stop();

				if (backgroundColor == null)
					backgroundColor = new SolidColorBrush(defaultBgColor);

				StandardContainer.Background = backgroundColor;
				// Both streams are rewound because ToImageSource and ToBitmapImage read them from
				// the current position.
				img1.Seek(0);

				if (img2 != null)
					img2.Seek(0);

				StandardImage1.Source = img1.ToImageSource();
				StandardImage2.Source = img2 == null ? null : img2.ToImageSource();
				StandardImage2.Visibility = Visibility.Visible;

				BitmapImage bmpImg1 = img1.ToBitmapImage();
				BitmapImage bmpImg2 = img2 == null ? null : img2.ToBitmapImage();

				double img1OriginalWidth = (double)bmpImg1.PixelWidth;
				double img1OriginalHeight = (double)bmpImg1.PixelHeight;

				double img2OriginalWidth = 0;
				double img2OriginalHeight = 0;

				if (bmpImg2 != null)
				{
					img2OriginalWidth = (double)bmpImg2.PixelWidth;
					img2OriginalHeight = (double)bmpImg2.PixelHeight;
				}

				// The container takes the larger width and the larger height of the two images,
				// which may come from different images. With no second image these are the first
				// image's own size.
				scaledWidth = (uint)Math.Max(img1OriginalWidth, img2OriginalWidth);
				scaledHeight = (uint)Math.Max(img1OriginalHeight, img2OriginalHeight);

				StandardContainer.Width = (double)scaledWidth;
				StandardContainer.Height = (double)scaledHeight;

				//// Set width & height of iamges to original size, this makes captureToStream capture at source image res
				StandardImage1.Width = img1OriginalWidth;
				StandardImage1.Height = img1OriginalHeight;

				StandardImage2.Width = img2OriginalWidth;
				StandardImage2.Height = img2OriginalHeight;

				// A slide starts the second image one container width or height away; its storyboard moves it to 0.
				((CompositeTransform)StandardImage2.RenderTransform).TranslateX = selectedStoryboard == SB_SlideLeft ? scaledWidth : selectedStoryboard == SB_SlideRight ? -(double)scaledWidth : 0;
				((CompositeTransform)StandardImage2.RenderTransform).TranslateY = selectedStoryboard == SB_SlideTop ? scaledHeight : selectedStoryboard == SB_SlideBottom ? -(double)scaledHeight : 0;
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Start a static transition between 2 assets
		/// </summary>
		private void StartStaticTransition(ImageStream img1, ImageStream img2 = null, int duration_ms = TRANSITION_DURATION_MS, int fps = TRANSITION_FPS, Brush backgroundColor = null)
		{
			try
			{
				InitTransition(img1, img2, backgroundColor);

				TimeSpan duration = TimeSpan.FromMilliseconds(duration_ms);
				// Frame count comes only from duration and fps, e.g. 1000 ms at 15 fps gives 15
				// frames.
				totalFrames = (int)((duration_ms / 1000.0) * fps);

				// WORKAROUND:As we cannot control how many frames will be generated capturing the canvas from the storyboard
				// (unless the storyboard last more than 1 second and we capture one frame per second) we scale the speed ratio so that the duration
				// in milliseconds multiplied by the owned speed ratio will always equal to the right milliseconds.

				// Time per frame in milliseconds, given by the ticker duration
				double timePerFrame = TICKER_DURATION_MS;

				// Calculate the speed ratio [based on target duration time vs original duration time]
				double newSpeedRatio = (1000.0 / ((double)totalFrames * timePerFrame));

				// Modify the speed ratio so it will always equal to the target milliseconds
				selectedStoryboard.SpeedRatio = newSpeedRatio;

				selectedStoryboard.Begin();
				sbTicker.Begin();
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Begin dynamic frame by frame transition
		/// </summary>
		private void StartDynamicTransition(List<ImageStream> frames1, List<ImageStream> frames2 = null, int duration_ms = TRANSITION_DURATION_MS, int fps = TRANSITION_FPS, Brush backgroundColor = null)
		{
			try
			{
				// frames1 must hold at least one frame, and frames2 too when it is passed. The
				// first frames size the container.
				InitTransition(frames1[0], (frames2 != null) ? frames2[0] : null, backgroundColor);

				this.totalFrames = frames1.Count;
				this.clip1Frames = frames1;
				this.clip2Frames = frames2;

				TimeSpan duration = TimeSpan.FromMilliseconds(duration_ms);
				// This overwrites the count taken from frames1, so the number of captured frames
				// follows duration and fps, not the clip length. Once a clip list runs out, the
				// handlers keep showing the last image.
				totalFrames = (int)((duration_ms / 1000.0) * fps);

				// WORKAROUND:As we cannot control how many frames will be generated capturing the canvas from the storyboard
				// (unless the storyboard last more than 1 second and we capture one frame per second) we scale the speed ratio so that the duration
				// in milliseconds multiplied by the owned speed ratio will always equal to the right milliseconds.

				// Time per frame in milliseconds, given by the ticker duration
				double timePerFrame = TICKER_DURATION_MS;

				// Calculate the speed ratio [based on target duration time vs original duration time]
				double newSpeedRatio = (1000.0 / ((double)totalFrames * timePerFrame));

				// Modify the speed ratio so it will always equal to the target milliseconds
				selectedStoryboard.SpeedRatio = newSpeedRatio;

				selectedStoryboard.Begin();
				sbTicker.Begin();
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Frame by frame updates for transitions with two video clips
		/// </summary>
		private void HandleDynamicTransitionFrame_Clip2Clip()
		{
			// On an empty list the previous image stays on screen.
			if (clip1Frames.Count <= 0 || clip2Frames.Count <= 0)
				return;

			StandardImage1.Source = clip1Frames[0].ToImageSource();
			StandardImage2.Source = clip2Frames[0].ToImageSource();
		}

		/// <summary>
		/// Frame by frame updates for transitions with only a single video clip (fade in / out)
		/// </summary>
		private void HandleDynamicTransitionFrame_SingleClip()
		{
			if (clip1Frames.Count <= 0)
				return;

			StandardImage1.Source = clip1Frames[0].ToImageSource();
			StandardImage2.Source = null;
		}

		/// <summary>
		/// Clear up started transition animation
		/// </summary>
		private void Reset()
		{
			if (selectedStoryboard == null)
				return;

			selectedStoryboard.Stop();
			selectedStoryboard.Completed -= selectedStoryboard_Completed;
		}

		#endregion

		#region Transition generators

		public void Transition_Static(TransitionsStatic transition, ImageStream frame1, ImageStream frame2 = null, int duration_ms = TRANSITION_DURATION_MS, int fps = TRANSITION_FPS, Brush backgroundColor = null)
		{
			try
			{
				Aborted = false;
				isDynamicTransition = false;

				switch (transition)
				{
					case TransitionsStatic.FadeIn:
						sampleType = SampleTypes.SingleClipStart;
						break;
					case TransitionsStatic.FadeOut:
						sampleType = SampleTypes.SingleClipEnd;
						break;
					default:
						sampleType = SampleTypes.Clip2Clip;
						// Every transition except FadeIn and FadeOut needs a second image, and the
						// check runs before any state is changed.
						if (frame2 == null)
							throw new Exception("frame2 not set in a clip2clip transition: '" + transition.ToString() + "'");
						break;
				}

				switch (transition)
				{
					case TransitionsStatic.FadeIn:
						selectedStoryboard = this.SB_FadeIn;
						break;
					case TransitionsStatic.FadeOut:
						selectedStoryboard = this.SB_FadeOut;
						break;
					case TransitionsStatic.Fade:
						selectedStoryboard = this.SB_Fade;
						break;
					case TransitionsStatic.CrossFade:
						selectedStoryboard = this.SB_CrossFade;
						break;
					case TransitionsStatic.SlideLeft:
						selectedStoryboard = this.SB_SlideLeft;
						break;
					case TransitionsStatic.SlideRight:
						selectedStoryboard = this.SB_SlideRight;
						break;
					case TransitionsStatic.SlideTop:
						selectedStoryboard = this.SB_SlideTop;
						break;
					case TransitionsStatic.SlideBottom:
						selectedStoryboard = this.SB_SlideBottom;
						break;
					case TransitionsStatic.Stripes:
						selectedStoryboard = this.SB_OverlayStripesSimple1;
						break;
					case TransitionsStatic.Twist:
						selectedStoryboard = this.SB_Twist;
						break;
					case TransitionsStatic.Fold:
						selectedStoryboard = this.SB_Fold;
						break;
					case TransitionsStatic.RotateZoom:
						selectedStoryboard = this.SB_RotateZoom;
						break;
					default:
						selectedStoryboard = this.SB_Fade;
						break;
				}

				StartStaticTransition(frame1, frame2, duration_ms, fps, backgroundColor);
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		public void Transition_Dynamic(TransitionsDynamic transition, List<ImageStream> frames1, List<ImageStream> frames2 = null, int duration_ms = TRANSITION_DURATION_MS, int fps = TRANSITION_FPS, Brush backgroundColor = null)
		{
			try
			{
				Aborted = false;
				isDynamicTransition = true;

				switch (transition)
				{
					case TransitionsDynamic.FadeIn:
						sampleType = SampleTypes.SingleClipStart;
						break;
					case TransitionsDynamic.FadeOut:
						sampleType = SampleTypes.SingleClipEnd;
						break;
					default:
						sampleType = SampleTypes.Clip2Clip;
						if (frames2 == null)
							throw new Exception("Clip 2 frames not set in a clip2clip transition: '" + transition.ToString() + "'");
						break;
				}

				// Unknown values leave selectedStoryboard as it was, which may be
				// null after a finished run.
				switch (transition)
				{
					case TransitionsDynamic.FadeIn:
						selectedStoryboard = this.SB_FadeIn;
						break;
					case TransitionsDynamic.FadeOut:
						selectedStoryboard = this.SB_FadeOut;
						break;
					case TransitionsDynamic.Fade:
						selectedStoryboard = this.SB_Fade;
						break;
					case TransitionsDynamic.CrossFade:
						selectedStoryboard = this.SB_CrossFade;
						break;
					case TransitionsDynamic.SlideLeft:
						selectedStoryboard = this.SB_SlideLeft;
						break;
					case TransitionsDynamic.SlideRight:
						selectedStoryboard = this.SB_SlideRight;
						break;
					case TransitionsDynamic.SlideTop:
						selectedStoryboard = this.SB_SlideTop;
						break;
					case TransitionsDynamic.SlideBottom:
						selectedStoryboard = this.SB_SlideBottom;
						break;
					case TransitionsDynamic.Stripes:
						selectedStoryboard = this.SB_OverlayStripesSimple1;
						break;
					case TransitionsDynamic.Twist:
						selectedStoryboard = this.SB_Twist;
						break;
					case TransitionsDynamic.Fold:
						selectedStoryboard = this.SB_Fold;
						break;
					case TransitionsDynamic.RotateZoom:
						selectedStoryboard = this.SB_RotateZoom;
						break;
				}

				StartDynamicTransition(frames1, frames2, duration_ms, fps, backgroundColor);
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		public void SetRotationZoomValue(int rotation)
		{
			KeyFrameRotateZoom_Rotation1.Value = rotation;
			// The two images rotate in opposite directions by the same amount, e.g. 90 gives +90
			// and -90.
			KeyFrameRotateZoom_Rotation2.Value = -rotation;
		}

		public void Preview_RotateZoom(int rotation, Brush background, int duration_ms)
		{
			try
			{
				// Reset removes the handler before it is added again after Begin, so repeated
				// previews raise Completed once each.
				Reset();
				isDynamicTransition = false;
				sampleType = SampleTypes.Clip2Clip;

				selectedStoryboard = SB_RotateZoom;

				if (background != null)
					StandardContainer.Background = background;

				TimeSpan duration = TimeSpan.FromMilliseconds(duration_ms);
				// The storyboard is 1 s long, so 500 ms gives a speed ratio of 2 and 2000 ms gives
				// 0.5. Zero gives an infinite ratio.
				double speedRatio = 1000.0 / duration.TotalMilliseconds;
				selectedStoryboard.SpeedRatio = speedRatio;
				// HoldEnd keeps the final rotation on screen after the preview ends.
				selectedStoryboard.FillBehavior = FillBehavior.HoldEnd;

				KeyFrameRotateZoom_Rotation1.Value = rotation;
				KeyFrameRotateZoom_Rotation2.Value = -rotation;

				selectedStoryboard.Begin();
				selectedStoryboard.Completed += selectedStoryboard_Completed;
			}
			catch (Exception e)
			{
				throw e;
			}
		}

		private void selectedStoryboard_Completed(object sender, object e)
		{
			SB_RotateZoom.Completed -= selectedStoryboard_Completed;
			if (this.Completed != null)
				this.Completed(this, EventArgs.Empty);
		}

		#endregion

		#region Preview frame sets (no transition, just display the frame sets)

		public void SetPreviewFrames(ImageStream frame1, ImageStream frame2 = null, int? maxWidth = null, int? maxHeight = null)
		{
			StandardImage1.Source = frame1.ToImageSource();

			if (frame2 != null)
				StandardImage2.Source = frame2.ToImageSource();
			else
				StandardImage2.Source = null;

			BitmapImage bmpImg1 = frame1.ToBitmapImage();
			BitmapImage bmpImg2 = frame2 == null ? null : frame2.ToBitmapImage();

			double img1OriginalWidth = (double)bmpImg1.PixelWidth;
			double img1OriginalHeight = (double)bmpImg1.PixelHeight;

			double img2OriginalWidth = 0;
			double img2OriginalHeight = 0;

			if (bmpImg2 != null)
			{
				img2OriginalWidth = (double)bmpImg2.PixelWidth;
				img2OriginalHeight = (double)bmpImg2.PixelHeight;
			}

			scaledWidth = (uint)Math.Max(img1OriginalWidth, img2OriginalWidth);
			scaledHeight = (uint)Math.Max(img1OriginalHeight, img2OriginalHeight);

			double aspectRatio = (double)scaledWidth / (double)scaledHeight;

			// Width is limited first and then height, keeping the ratio. For example 1920×1080
			// with maxWidth 960 becomes 960×540, using integer division.
			if (maxWidth.HasValue && scaledWidth > maxWidth)
			{
				scaledHeight = (uint)(scaledHeight * maxWidth / scaledWidth);
				scaledWidth = (uint)maxWidth;
			}

			if (maxHeight.HasValue && scaledHeight > maxHeight)
			{
				scaledWidth = (uint)(scaledWidth * maxHeight / scaledHeight);
				scaledHeight = (uint)maxHeight;
			}

			StandardContainer.Width = (double)scaledWidth;
			StandardContainer.Height = (double)scaledHeight;

			StandardImage1.Stretch = Stretch.Uniform;
			StandardImage2.Stretch = Stretch.Uniform;
			// Only the first frame is visible in the preview, even when a second frame is set.
			StandardImage2.Visibility = Visibility.Collapsed;
		}

		#endregion

		#region Image effects

		/// <summary>
		/// Extrapolates a given image into a set of individual frame images that can be easily displayed in a sequence via the sampler, think a simpler version of KenBurns
		/// </summary>
		/// <returns>List of generated files</returns>
		public async Task<List<StorageFile>> ImageEffect_KenBurns(IRandomAccessStream originalImage, TimeSpan duration, int fps = 30)
		{
			Aborted = false;
			frameCounter = 0;
			Frames.Clear();

			if (clip1Frames != null)
				clip1Frames.Clear();

			if (clip2Frames != null)
				clip2Frames.Clear();

			sbTicker.Stop();

			List<StorageFile> retFiles = new List<StorageFile>();

			sampleType = SampleTypes.KenBurns;

			//Set up number of results to generate based on duration
			int nrResults = (int)(duration.TotalSeconds * fps);

			// Perform some basic calculations, including not exceeding platform image sample limits
			// Get the image's current dimentions
			BitmapImage img = new BitmapImage();
			img.SetSource(originalImage);

			int maxWidth = MainPage.SamplerMaxWidth;
			int maxHeight = MainPage.SamplerMaxHeight;

			scaledWidth = (uint)img.PixelWidth;
			scaledHeight = (uint)img.PixelHeight;

			// Work out if this exceeds the max dimension sizes
			double aspectRatio = (double)scaledWidth / (double)scaledHeight;

			// Only the longer side is checked against its limit: width for landscape and square
			// images, height for portrait.
			if (aspectRatio >= 1.0)
			{
				if (scaledWidth > MainPage.SamplerMaxWidth)
				{
					scaledWidth = (uint)maxWidth;
					scaledHeight = (uint)(maxWidth / aspectRatio);
				}
			}
			else
			{
				if (scaledHeight > maxHeight)
				{
					scaledHeight = (uint)maxHeight;
					scaledWidth = (uint)(maxHeight * aspectRatio);
				}
			}

			// Pick one of the four corners as a primary focus
			Random rnd = new Random();
			// The buffer lies between 10 % and 60 %. For example, 0.3 on a 1000 px width gives a
			// cropWidth of 1300.
			double sizeIncrease = 0.1 + rnd.NextDouble() * 0.5; // 10 - 60 % buffer on the current image size so we can crop that
			uint cropWidth = (uint)System.Math.Round(sizeIncrease * (double)(scaledWidth)) + scaledWidth;
			uint cropHeight = (uint)System.Math.Round(sizeIncrease * (double)(scaledHeight)) + scaledHeight;

			// Calculate how much we need to move each axis between frames and the count of frames in total
			double changeRateX = (double)(cropWidth - scaledWidth) / (double)nrResults;
			double changeRateY = (double)(cropHeight - scaledHeight) / (double)nrResults;

			// A third variable is how the crop mode is determined, this will be randomly chosen between four options at the centre of one of the four corners of the image
			// OR by a combination of being in one of the corners as an anchor but also still shifting over each frame (this can work in combination with any of the other crop options)
			int maxMove = (int)System.Math.Ceiling((double)(cropWidth - scaledWidth) / (double)nrResults);
			uint cropMoveX = (uint)rnd.Next(1, maxMove+1);
			int maxMoveY = (int)System.Math.Ceiling((double)(cropHeight - scaledHeight) / (double)nrResults);
			uint cropMoveY = (uint)rnd.Next(1, maxMoveY+1);

			// This picks a value from 0 to 5. Mode 0 drifts only horizontally, mode 1 only
			// vertically, and modes 2–5 drift diagonally at the smaller of the two rates.
			int cropMode = rnd.Next(0,6);
			switch (cropMode)
			{
				case 0: //top left
					cropMoveY = 0;
					break;
				case 1: //top right
					cropMoveX = 0;
					break;

				default: //anything else in 2-5 includes a mixture of corner start position and movement from image (hopefully this gives us the best balance of effects naturally)
					uint minMove = System.Math.Min(cropMoveX, cropMoveY);
					cropMoveX = cropMoveY = minMove;
					break;
			}

			// Across nr results generate crop points spanning from small (top left) of the app images (at the twenty percent intersect) in four corners out to the edge of the image and lock into one (bottom right)
			// e.g. top left = (0,0), top right (0, maxX), bottom left (maxY, 0), bottom right (maxY, maxX) and everything between
			originalImage = (await ImageManipulator.Resize(originalImage, (int)scaledWidth, (int)scaledHeight)) as InMemoryRandomAccessStream;

			uint actCropX = 0;
			uint actCropY = 0;

			
			InMemoryRandomAccessStream streamStorage = new InMemoryRandomAccessStream();
			for (int frameIndex=0;frameIndex<nrResults;frameIndex++)
			{
				// Cancellation is checked once per frame. It deletes the files written so far,
				// raises Completed, and returns null instead of a list.
				if (Aborted)
				{
					if (Frames != null && Frames.Count > 0)
					{
						foreach (StorageFile frame in Frames)
						{
							await frame.DeleteAsync();
						}

						Frames.Clear();
					}

					if (this.Completed != null)
						this.Completed(this, EventArgs.Empty);

					Aborted = false;

					return null;
				}

				uint cropX = cropMoveX * (uint)frameIndex;
				uint cropY = cropMoveY * (uint)frameIndex;

				// The crop origin never moves back from the previous frame's origin.
				if (cropX < actCropX)
					cropX = actCropX;
				if (cropY < actCropY)
					cropY = actCropY;

				uint realWidth = scaledWidth - (uint)System.Math.Round(frameIndex * changeRateX);
				uint realHeight = scaledHeight - (uint)System.Math.Round(frameIndex * changeRateY);

				// Keep the crop area inside the scaled image
				if (cropX + realWidth > scaledWidth)
				{
					realWidth = scaledWidth - cropX;
				}

				if (cropY + realHeight > scaledHeight)
				{
					realHeight = scaledHeight - cropY;
				}

				actCropX = cropX;
				actCropY = cropY;

				// The three-digit index keeps files in frame order when sorted by name. The GUID
				// keeps each run's names distinct.
				string filename = "kb_" + frameIndex.ToString("000") + "_" + Guid.NewGuid().ToString() + ".jpg";
				StorageFile file = await ApplicationData.Current.TemporaryFolder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);

				// Don't do the resize if we're a low-ram device
				if (Utils.IsLowRamDevice())
				{
					BitmapTransform trans = new BitmapTransform();
					trans.Bounds = new BitmapBounds()
					{
						X = cropX,
						Y = cropY,
						Width = realWidth,
						Height = realHeight
					};

					await ImageManipulator.SaveBitmapAsync(originalImage, file, trans);
				}
				else
				{
					InMemoryRandomAccessStream intStream = await ImageManipulator.Crop(originalImage, cropX, cropY, realWidth, realHeight);
					// The crop is scaled back to full size, which produces the zoom-in effect.
					intStream = await ImageManipulator.Resize(intStream, (int)scaledWidth, (int)scaledHeight) as InMemoryRandomAccessStream;

					await ImageManipulator.SaveBitmapAsync(intStream, file, null);
				}

				Frames.Add(file);
				retFiles.Add(file);

				//Update Progress
				if (frameIndex != 0 && OnProgress != null)
					OnProgress(this, new ValueEventArgs<double>(100.0 * frameIndex / nrResults));
			}

			if (this.Completed != null)
				this.Completed(this, EventArgs.Empty);

			return retFiles;
		}

		#endregion
		
		#region A few events to help manage the dynamic transition updates (custom frame per second option for transitions)

		private async void sbTicker_Completed(object sender, object e)
		{
			// Cancelling deletes every frame file written so far, raises Completed rather than a
			// separate event, and clears Aborted so the control can be reused.
			if (Aborted)
			{
				sbTicker.Stop();

				if (selectedStoryboard != null)
					selectedStoryboard.Stop();

				if (Frames != null && Frames.Count > 0)
				{
					foreach (StorageFile file in Frames)
					{
						await file.DeleteAsync();
					}

					Frames.Clear();
				}

				if (this.Completed != null)
					this.Completed(this, EventArgs.Empty);

				Aborted = false;

				return;
			}

			// Progress is not reported for frame 0. The last report is (totalFrames - 1) /
			// totalFrames, e.g. 93.3 % for 15 frames, and Completed then marks the end.
			if (frameCounter != 0 && OnProgress != null)
				OnProgress(this, new ValueEventArgs<double>(100.0 * frameCounter / this.totalFrames));

			if (frameCounter < totalFrames)
			{
				// The ticker is stopped and the storyboard paused while the async capture and save
				// run. Without this the animation would keep moving during the awaits, and frames
				// would not be evenly spaced in animation time.
				sbTicker.Stop();

				if (selectedStoryboard != null)
					selectedStoryboard.Pause();

				// Check here for more complex frame updates, to potentially share memory between stages in future
				if (isDynamicTransition)
				{
					if (sampleType == SampleTypes.Clip2Clip)
					{
						HandleDynamicTransitionFrame_Clip2Clip();
					}
					else if (sampleType == SampleTypes.SingleClipStart || sampleType == SampleTypes.SingleClipEnd)
					{
						HandleDynamicTransitionFrame_SingleClip();
					}
				}

				// The one shared stream is rewound and re-encoded for every frame. SaveBitmapAsync
				// must finish reading it before the next tick writes again.
				stream.Seek(0);

				RenderTargetBitmap renderTarget = await CaptureToStreamAsync(StandardContainer, stream, BitmapEncoder.JpegEncoderId);

				// Frames are removed only after the capture, so the next tick shows the next clip
				// frame. Index 0 is always the current one.
				if (isDynamicTransition)
				{
					// Remove the images when they are used
					if (clip1Frames != null)
					{
						if (clip1Frames.Count > 0)
						{
							clip1Frames.RemoveAt(0);
						}
					}

					if (clip2Frames != null)
					{
						if (clip2Frames.Count > 0)
						{
							clip2Frames.RemoveAt(0);
						}
					}
				}

				if (renderTarget != null)
				{
					// Create temporary storage file
					String finalFilename = frameCounter + "_" + Guid.NewGuid().ToString() + ".jpg";
					StorageFile storageFile = await ApplicationData.Current.TemporaryFolder.CreateFileAsync(finalFilename, CreationCollisionOption.ReplaceExisting);

					// Write to storage file
					var transform = new BitmapTransform();
					// The capture is scaled back to the largest source size, since the rendered
					// pixel size can differ from the container's layout size.
					transform.ScaledWidth = scaledWidth;
					transform.ScaledHeight = scaledHeight;
					await ImageManipulator.SaveBitmapAsync(stream, storageFile, transform);

					Frames.Add(storageFile);
				}

				// The counter advances even when no render target came back, so a failed capture
				// skips that frame number instead of retrying it.
				frameCounter++;

				// The storyboard resumes and the ticker restarts only after the file is written.
				// This keeps one capture in flight at a time.
				if (selectedStoryboard != null)
					selectedStoryboard.Resume();

				sbTicker.Begin();
			}
			else
			{
				// Clearing selectedStoryboard means a later start must choose a storyboard again
				// through Transition_Static or Transition_Dynamic.
				if (selectedStoryboard != null)
				{
					selectedStoryboard.Stop();
					selectedStoryboard = null;
				}

				sbTicker.Stop();

				if (this.Completed != null)
					this.Completed(this, EventArgs.Empty);
			}
		}

		private async Task<RenderTargetBitmap> CaptureToStreamAsync(FrameworkElement uielement, IRandomAccessStream stream, Guid encoderId)
		{
			RenderTargetBitmap renderTarget = new RenderTargetBitmap();

			await renderTarget.RenderAsync(uielement);

			var pixelBuffer = await renderTarget.GetPixelsAsync();

			// The display's logical DPI is only written into the JPEG as metadata. The pixel size
			// comes from the render target.
			float dpi = Windows.Graphics.Display.DisplayInformation.GetForCurrentView().LogicalDpi;

			var encoder = await BitmapEncoder.CreateAsync(encoderId, stream);
			encoder.SetPixelData(
				 BitmapPixelFormat.Bgra8,
				 BitmapAlphaMode.Ignore,
				 (uint)renderTarget.PixelWidth,
				 (uint)renderTarget.PixelHeight,
				 dpi,
				 dpi,
				 pixelBuffer.ToArray());

			await encoder.FlushAsync();

			return renderTarget;
		}

		#endregion
	}
}
