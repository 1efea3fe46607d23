/*
 * Extension helpers that keep per-item metadata for MediaClip and BackgroundAudioTrack objects as
 * string entries in their UserData dictionaries, and that convert between WinRT buffers, streams,
 * files and XAML images. The AddOrUpdate setters write a key that a matching getter later reads
 * back, so numbers and enum values round-trip as decimal text. The Type, SubType, FilePath,
 * OriginalFilePath, ImageFilter and stretch-rate getters fall back to Undefined, an empty string
 * or 1 when their key is absent, but the Index getters expect AddOrUpdateIndex to have run first.
 * The conversion helpers build on each other: a file becomes a buffer, a buffer becomes a stream,
 * and a stream becomes a BitmapImage or WriteableBitmap.
 */
using System;
using System.Threading.Tasks;
using Windows.Graphics.Imaging;
using Windows.Media.Editing;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Storage.FileProperties;
using System.Linq;
using System.Runtime;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Media.Effects;
using Windows.Media.Transcoding;

namespace MovieMaker
{
    /// <summary>
    /// Stateless static class; every member reads or writes only the object passed in, so the
    /// UserData key strings used here are the only link between setters and getters.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// A render can complete with a failure reason instead of throwing; this throws then, so the
        /// caller's catch handles it as any other failed step.
        /// </summary>
        public static void ThrowIfRenderFailed(this TranscodeFailureReason result, string message = "Render failed: ")
        {
            if (result != TranscodeFailureReason.None)
            {
                // The enum's name is appended to the message, so the exception text reads as the
                // prefix followed by the failure reason.
                throw new Exception(message + result);
            }
        }

        /// <summary>
        /// Maps the effect enum to the activatable class id string used to register the effect;
        /// Undefined yields an empty string and any value without a case yields "Unknown".
        /// </summary>
        public static string ToClassId(this VideoEffectClassIds effect)
        {
            switch (effect)
            {
                case VideoEffectClassIds.Undefined:
                    return string.Empty;
                case VideoEffectClassIds.GreyEffect:
                    return "GrayscaleTransform.GrayscaleEffect";

                case VideoEffectClassIds.SlowMotionEffect:
                    // SlowMotionStretchRate looks for this exact string among a clip's effect
                    // definitions, so the two literals have to stay identical.
                    return "Windows.Media.Effects.SlowMotionEffect";
                case VideoEffectClassIds.InvertEffect:
                    return "InvertTransform.InvertEffect";
                case VideoEffectClassIds.PolarEffect:
                    return "PolarTransform.PolarEffect";
                case VideoEffectClassIds.SepiaEffect:
                    return "Ralrevia.MediaExtension.SepiaEffect";
                case VideoEffectClassIds.BrightEffect:
                    return "Ralrevia.MediaExtension.BrightEffect";
                case VideoEffectClassIds.LeftShadowEffect:
                    return "Ralrevia.MediaExtension.LeftShadowEffect";
                case VideoEffectClassIds.BlueContrastEffect:
                    return "Ralrevia.MediaExtension.BlueContrastEffect";
                case VideoEffectClassIds.EdgeEffect:
                    return "Ralrevia.MediaExtension.EdgeEffect";
                case VideoEffectClassIds.ToonEffect:
                    return "Ralrevia.MediaExtension.ToonEffect";
                case VideoEffectClassIds.TwirlEffect:
                    return "Ralrevia.MediaExtension.TwirlEffect";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Same mapping as the video overload, for the audio effect enum; only Undefined and
        /// FadeEffect have cases.
        /// </summary>
        public static string ToClassId(this AudioEffectClassIds effect)
        {

            switch (effect)
            {

                case AudioEffectClassIds.Undefined:
                    return string.Empty;
                case AudioEffectClassIds.FadeEffect:
                    return "TelraRio.Audio.MovieMaker.Effects.FadeEffect";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// A background track's position in the composition starts at its Delay.
        /// </summary>
        public static TimeSpan StartTimeInComposition(this BackgroundAudioTrack track)
        {
            return track.Delay;
        }

        public static TimeSpan EndTimeInComposition(this BackgroundAudioTrack track)
        {
            // End is the Delay plus the trimmed length; for example a 5 s delay with 10 s of
            // trimmed audio ends at 15 s.
            return track.Delay + track.TrimmedDuration;
        }

        public static int IndexInComposition(this BackgroundAudioTrack track)
        {
            // No ContainsKey check here, unlike the Type getters, so the "Index" entry has to be
            // written with AddOrUpdateIndex before this is called; the text is parsed back to an
            // int.
            return int.Parse(track.UserData["Index"]);
        }
        public static int IndexInComposition(this MediaClip clip)
        {
            return int.Parse(clip.UserData["Index"]);
        }

        /// <summary>
        /// Type is stored as the enum's integer value in decimal text by AddOrUpdateType; a missing
        /// key gives Undefined rather than an error.
        /// </summary>
        public static MovieMaker.MediaTypeEnum MediaType(this MediaClip clip)
        {

            if (clip.UserData.ContainsKey("Type"))
            {
                return (MediaTypeEnum)int.Parse(clip.UserData["Type"]);
            }
            else
            {
                return MediaTypeEnum.Undefined;
            }

        }

        public static MovieMaker.MediaTypeEnum MediaType(this BackgroundAudioTrack clip)
        {

            if (clip.UserData.ContainsKey("Type"))
            {

                return (MediaTypeEnum)int.Parse(clip.UserData["Type"]);

            }
            else
            {
                return MediaTypeEnum.Undefined;
            }
        }

        /// <summary>
        /// SubType is parsed into the same MediaTypeEnum as Type, and it is written by
        /// AddOrUpdateSubType in the same integer-text form.
        /// </summary>
        public static MovieMaker.MediaTypeEnum MediaSubType(this MediaClip clip)
        {

            if (clip.UserData.ContainsKey("SubType"))
            {

                return (MediaTypeEnum)int.Parse(clip.UserData["SubType"]);

            }
            else
            {
                return MediaTypeEnum.Undefined;
            }
        }

        public static MovieMaker.MediaTypeEnum MediaSubType(this BackgroundAudioTrack clip)
        {

            if (clip.UserData.ContainsKey("SubType"))
            {
                return (MediaTypeEnum)int.Parse(clip.UserData["SubType"]);
            }
            else
            {
                return MediaTypeEnum.Undefined;
            }
        }

        /// <summary>
        /// Returns the slow-motion rate either from stored metadata or, when previewOnly is true,
        /// from the SlowMotionEffectDefinition attached to the clip; both paths return 1 when
        /// nothing is found, meaning normal speed.
        /// </summary>
        public static double SlowMotionStretchRate(this MediaClip clip, bool previewOnly = false)
        {

            if (previewOnly == false)
            {
                if (clip.UserData.ContainsKey("SlowMotionStretchRate"))
                {
                    // The rate is kept as an integer count of thousandths, so "500" becomes 0.5
                    // here.
                    var num = double.Parse(clip.UserData["SlowMotionStretchRate"]);
                    return ((double)num) / 1000;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                // Finds the effect by its class id string rather than by type, matching the value
                // ToClassId gives for SlowMotionEffect.
                var definition = clip.VideoEffectDefinitions.FirstOrDefault(x => x.ActivatableClassId == "Windows.Media.Effects.SlowMotionEffect");

                if (definition != null)
                {
                    // The cast relies on any definition with that class id being a
                    // SlowMotionEffectDefinition.
                    double stretchRateAsDouble = (definition as SlowMotionEffectDefinition).TimeStretchRate;
                    return stretchRateAsDouble;
                }
                else
                {

                    return 1;
                }
            }


        }



        /// <summary>
        /// Returns the track's stored key, creating and storing a new GUID string on first use or
        /// whenever renew is true, so later calls return the same key until it is renewed.
        /// </summary>
        public static string UniqueKey(this BackgroundAudioTrack track, bool renew = false)
        {

            if ((renew == false) && track.UserData.ContainsKey("UniqueKey"))
            {
                return track.UserData["UniqueKey"];
            }

            var id = "";

            id = Guid.NewGuid().ToString();

            // Writing through the indexer both adds a missing key and replaces an existing one,
            // which is why no ContainsKey branch is needed here.
            track.UserData["UniqueKey"] = id;

            return id;


        }

        /// <summary>
        /// Same lazy GUID key as the track overload, stored under the same "UniqueKey" entry on the
        /// clip.
        /// </summary>
        public static string UniqueKey(this MediaClip clip, bool renew = false)
        {

            if ((renew == false) && clip.UserData.ContainsKey("UniqueKey"))
            {
                return clip.UserData["UniqueKey"];
            }

            var id = "";

            id = Guid.NewGuid().ToString();

            clip.UserData["UniqueKey"] = id;

            return id;


        }

        /// <summary>
        /// Stores the clip's position as decimal text; IndexInComposition parses it back to an int.
        /// </summary>
        public static void AddOrUpdateIndex(this MediaClip track, int index)
        {


            if (track.UserData.ContainsKey("Index"))
            {

                track.UserData["Index"] = index.ToString();
            }
            else
            {
                track.UserData.Add("Index", index.ToString());
            }



        }

        /// <summary>
        /// Track counterpart of the clip overload, using the same "Index" key.
        /// </summary>
        public static void AddOrUpdateIndex(this BackgroundAudioTrack track, int index)
        {


            if (track.UserData.ContainsKey("Index"))
            {

                track.UserData["Index"] = index.ToString();
            }
            else
            {
                track.UserData.Add("Index", index.ToString());
            }



        }

        /// <summary>
        /// Returns the stored path, or an empty string when none was set, so callers can test for
        /// emptiness instead of catching errors.
        /// </summary>
        public static string FilePath(this MediaClip clip)
        {
            if (clip.UserData.ContainsKey("FilePath"))
            {
                return clip.UserData["FilePath"].ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Kept under a separate key from FilePath, so a clip can hold both a current and an
        /// original path.
        /// </summary>
        public static string OriginalFilePath(this MediaClip clip)
        {
            if (clip.UserData.ContainsKey("OriginalFilePath"))
            {
                return clip.UserData["OriginalFilePath"].ToString();
            }
            else
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Returns the stored filter name, or an empty string when no filter was recorded.
        /// </summary>
        public static string ImageFilter(this MediaClip clip)
        {
            if (clip.UserData.ContainsKey("ImageFilter"))
            {
                return clip.UserData["ImageFilter"].ToString();
            }
            else
            {
                return string.Empty;
            }
        }



        /// <summary>
        /// A clip counts as audio when its file path ends with "audioonly.png", compared
        /// case-insensitively after lowering; a clip with no path gets an empty string and so
        /// returns false.
        /// </summary>
        public static bool IsAudioClip(this MediaClip clip)
        {
            return FilePath(clip).ToLower().EndsWith("audioonly.png");
        }


        /// <summary>
        /// ContainsKey chooses between replacing and adding, so repeated calls overwrite the path
        /// rather than adding a second entry.
        /// </summary>
        public static void AddOrUpdateFilePath(this MediaClip clip, string filePath)
        {
            if (clip.UserData.ContainsKey("FilePath"))
            {

                clip.UserData["FilePath"] = filePath;
            }
            else
            {
                clip.UserData.Add("FilePath", filePath);
            }
        }

        public static void AddOrUpdateOriginalFilePath(this MediaClip clip, string filePath)
        {
            if (clip.UserData.ContainsKey("OriginalFilePath"))
            {

                clip.UserData["OriginalFilePath"] = filePath;
            }
            else
            {
                clip.UserData.Add("OriginalFilePath", filePath);
            }
        }

        public static void AddOrUpdateImageFilter(this MediaClip clip, string filterName)
        {
            if (clip.UserData.ContainsKey("ImageFilter"))
            {

                clip.UserData["ImageFilter"] = filterName;
            }
            else
            {
                clip.UserData.Add("ImageFilter", filterName);
            }
        }

        public static void AddOrUpdateFilePath(this BackgroundAudioTrack track, string filePath)
        {
            if (track.UserData.ContainsKey("FilePath"))
            {

                track.UserData["FilePath"] = filePath;
            }
            else
            {
                track.UserData.Add("FilePath", filePath);
            }
        }

        public static string FilePath(this BackgroundAudioTrack track)
        {
            if (track.UserData.ContainsKey("FilePath"))
            {
                return track.UserData["FilePath"].ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The enum is saved as its integer value in text, the form MediaType parses back with
        /// int.Parse.
        /// </summary>
        public static void AddOrUpdateType(this MediaClip track, MediaTypeEnum type)
        {



            if (track.UserData.ContainsKey("Type"))
            {
                track.UserData["Type"] = ((int)type).ToString();
            }
            else
            {
                track.UserData.Add("Type", ((int)type).ToString());
            }

        }

        public static void AddOrUpdateType(this BackgroundAudioTrack track, MediaTypeEnum type)
        {


            if (track.UserData.ContainsKey("Type"))
            {
                track.UserData["Type"] = ((int)type).ToString();
            }
            else
            {
                track.UserData.Add("Type", ((int)type).ToString());
            }

        }


        /// <summary>
        /// SubType uses the same integer-text encoding as Type, under its own key.
        /// </summary>
        public static void AddOrUpdateSubType(this BackgroundAudioTrack track, MediaTypeEnum type)
        {



            if (track.UserData.ContainsKey("SubType"))
            {
                track.UserData["SubType"] = ((int)type).ToString();
            }
            else
            {
                track.UserData.Add("SubType", ((int)type).ToString());
            }

        }

        public static void AddOrUpdateSubType(this MediaClip track, MediaTypeEnum type)
        {



            if (track.UserData.ContainsKey("SubType"))
            {
                track.UserData["SubType"] = ((int)type).ToString();
            }
            else
            {
                track.UserData.Add("SubType", ((int)type).ToString());
            }

        }

        /// <summary>
        /// Stores the rate multiplied by 1000 and truncated to an int, so 0.5 saves as "500" and
        /// 0.3337 saves as "333", which reads back as 0.333.
        /// </summary>
        public static void AddOrUpdateSlowMotionStretchRate(this MediaClip track, double stretchRate)
        {


            if (track.UserData.ContainsKey("SlowMotionStretchRate"))
            {
                track.UserData["SlowMotionStretchRate"] = ((int)(stretchRate * 1000)).ToString();
            }
            else
            {
                track.UserData.Add("SlowMotionStretchRate", ((int)(stretchRate * 1000)).ToString());
            }

        }

        /// <summary>
        /// Returns the size in bytes from the file's basic properties, or 0 if reading the
        /// properties throws.
        /// </summary>
        public static async Task<long> FileSize(this StorageFile file)
        {

            try
            {

                BasicProperties basicProperties = await file.GetBasicPropertiesAsync();
                return (long)basicProperties.Size;

            }
            catch (Exception)
            {
                return 0;

            }

        }

        /// <summary>
        /// Formats the size with FileSizeFormat; an empty string is returned when the properties
        /// cannot be read.
        /// </summary>
        public static async Task<string> FileSizeAsString(this StorageFile file)
        {
            try
            {

                BasicProperties basicProperties = await file.GetBasicPropertiesAsync();
                return Extensions.FileSizeFormat((long)basicProperties.Size);

            }
            catch (Exception)
            {
                return "";

            }


        }

        /// <summary>
        /// Picks the largest binary unit the length reaches: 500 gives "500 bytes", 1536 gives
        /// "1.50 KB", and 3145728 gives "3.00 MB"; units above bytes show two decimals.
        /// </summary>
        public static string FileSizeFormat(long bytesLen)
        {
            try
            {
                long ONE_KB = 1024;
                long ONE_MB = ONE_KB * 1024;
                long ONE_GB = ONE_MB * 1024;

                if (bytesLen < ONE_KB)
                    return String.Format("{0} bytes", bytesLen);
                else if (bytesLen < ONE_MB)
                    return String.Format("{0:0.00} KB", (bytesLen / (double)ONE_KB));
                else if (bytesLen < ONE_GB)
                    return String.Format("{0:0.00} MB", (bytesLen / (double)ONE_MB));
                else
                    return String.Format("{0:0.00} GB", (bytesLen / (double)ONE_GB));
            }
            catch (Exception ex)
            {

                // Fallback plain form if formatting throws.
                return bytesLen + " bytes";
            }

        }

        // read the buffer in an asynchronous stream and copy to a new buffer
        public static async Task<IBuffer> Clone(this IBuffer buff)
        {

            // The target buffer is sized to the source length so a single read can hold all of it.
            Windows.Storage.Streams.Buffer tmpbuf = new Windows.Storage.Streams.Buffer(buff.Length);

            var strm = buff.ToStream();

            // The whole stream is read into the new buffer, and the task returns the buffer that
            // ReadAsync fills.
            return await strm.ReadAsync(tmpbuf, (UInt32)strm.Size, InputStreamOptions.None);
        }

        public static IStorageFile ToStorageFile(this IBuffer buff)
        {
            // Wraps the buffer in an InMemoryStorageFile so it can be passed where an IStorageFile
            // is expected.
            InMemoryStorageFile file = new InMemoryStorageFile(buff);

            return file;
        }

        public static async Task<IBuffer> ToBuffer(this IRandomAccessStream stream)
        {

            // Rewinding first makes the read cover the whole stream, whatever position earlier
            // reads left it at.
            stream.Seek(0);


            Windows.Storage.Streams.Buffer tmpbuf = new Windows.Storage.Streams.Buffer((UInt32)stream.Size);

            // Reads Size bytes into a buffer of that capacity; the returned buffer holds what was
            // read.
            return await stream.ReadAsync(tmpbuf, (UInt32)stream.Size, InputStreamOptions.None);
        }

        public static async Task<IBuffer> ToBuffer(this IStorageFile fl)
        {
            IRandomAccessStream s = null;

            IBuffer ib = null;

            // The stream is opened before the try block, and the finally disposes it after the
            // read.
            s = await fl.OpenAsync(FileAccessMode.Read);

            try
            {
                // An empty file skips the read, so the method returns null rather than an empty
                // buffer.
                if (s.Size > 0)
                {
                    byte[] bytes = new byte[s.Size];

                    // The byte array is wrapped as a buffer of the file's length, and Partial lets
                    // the read finish with whatever data is available.
                    ib = await s.ReadAsync(bytes.AsBuffer(0, (int)s.Size), (uint)s.Size, InputStreamOptions.Partial);
                }
            }
            finally
            {
                if (s != null)
                {
                    s.Dispose();
                }
            }

            return ib;
        }

        public static async Task<IRandomAccessStream> ToStream(this Windows.Storage.IStorageFile fl)
        {

            // Opens the file read-only; the caller owns the returned stream and is responsible for
            // disposing it.
            return await fl.OpenAsync(FileAccessMode.Read);
        }

        public static async Task<ImageSource> ToImageSource(this IStorageFile fl)
        {

            IRandomAccessStream s = await fl.OpenAsync(FileAccessMode.Read);
            // The open stream is handed to ToImageSource, which decodes it into a BitmapImage.
            return s.ToImageSource();
        }

        /// <summary>
        /// Renders the element to pixels, encodes them with the chosen encoder id into an in-memory
        /// stream and returns that stream.
        /// </summary>
        public static async Task<InMemoryRandomAccessStream> CaptureToStreamAsync(this FrameworkElement uielement, Guid encoderId)
        {

            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap();
            try
            {

                // Rendering has to finish before GetPixelsAsync, which reads the pixels of the
                // last render.
                await renderTargetBitmap.RenderAsync(uielement);


                var pixelBuffer = await renderTargetBitmap.GetPixelsAsync();

                // Reads the logical DPI of the current view, so this has to run where a current
                // view is available; the value is written as both horizontal and vertical DPI.
                var logDpi = Windows.Graphics.Display.DisplayInformation.GetForCurrentView().LogicalDpi;

                InMemoryRandomAccessStream ms = new InMemoryRandomAccessStream();
                var encoder = await BitmapEncoder.CreateAsync(encoderId, ms);


                // Pixels come back from RenderTargetBitmap as BGRA8, so that format is declared
                // here; alpha is ignored in the encoded image.
                encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Ignore, (uint)renderTargetBitmap.PixelWidth,
                                     (uint)renderTargetBitmap.PixelHeight, logDpi, logDpi,
                                     pixelBuffer.ToArray());

                // Flushing writes the encoded image into the stream; before this the stream does
                // not hold the finished image.
                await encoder.FlushAsync();

                return ms;
            }
            catch (Exception ex)
            {

                throw ex;
            }


        }



        public static IRandomAccessStream ToStream(this IBuffer ibuffer)
        {
            // Wraps the buffer as a .NET stream and then as an IRandomAccessStream, giving the
            // WinRT stream type the image APIs here take.
            return WindowsRuntimeBufferExtensions.AsStream(ibuffer).AsRandomAccessStream();
        }

        public static Byte[] ToBytes(this IBuffer buffer)
        {


            // Copies exactly buffer.Length bytes out of the buffer into a new array.
            DataReader dataReader = DataReader.FromBuffer(buffer);
            byte[] bytes = new byte[buffer.Length];
            dataReader.ReadBytes(bytes);
            return bytes;


        }

        public static System.IO.Stream ToStream2(this IBuffer ibuffer)
        {
            // Like ToStream but stops at the .NET Stream without the random-access wrapper.
            return WindowsRuntimeBufferExtensions.AsStream(ibuffer);
        }

        public static System.IO.Stream AsStream2(this IRandomAccessStream ibuffer)
        {
            // Converts the WinRT stream to a .NET Stream.
            return WindowsRuntimeStreamExtensions.AsStream(ibuffer);
        }



        public static System.IO.Stream ToStream(this IRandomAccessStream stream)
        {
            // Wraps the stream as a .NET Stream, the same conversion AsStream2 performs.
            return WindowsRuntimeStreamExtensions.AsStream(stream);
        }

        public static async Task<ImageSource> ToImageSource(this IBuffer buff)
        {
            BitmapImage img = new BitmapImage();

            // The buffer is wrapped as a random-access stream and rewound so decoding starts at
            // the first byte.
            var strm = buff.ToStream();
            strm.Seek(0);
            // Decoding is asynchronous, so the image is returned only after the source has been
            // set.
            await img.SetSourceAsync(strm);


            return img;
        }

        /// <summary>
        /// Decodes the stream synchronously into a BitmapImage returned as its ImageSource base
        /// type.
        /// </summary>
        public static ImageSource ToImageSource(this IRandomAccessStream imageStream)
        {


            BitmapImage bitmapImage = new BitmapImage();

            bitmapImage.SetSource(imageStream);

            return bitmapImage;
        }


        /// <summary>
        /// Same decode as ToImageSource, but typed as BitmapImage for callers that need its
        /// properties.
        /// </summary>
        public static BitmapImage ToBitmapImage(this IRandomAccessStream imageStream)
        {


            BitmapImage bitmapImage = new BitmapImage();

            bitmapImage.SetSource(imageStream);

            return bitmapImage;
        }

        /// <summary>
        /// Decodes the stream twice: once into a BitmapImage to learn its pixel size, then into a
        /// WriteableBitmap created at that size.
        /// </summary>
        public static async Task<WriteableBitmap> ToWriteableBitmap(this IRandomAccessStream bmp)
        {


            BitmapImage bitmapImage = new BitmapImage();

            bitmapImage.SetSource(bmp);

            var newwriteablebitmap = new WriteableBitmap(bitmapImage.PixelWidth, bitmapImage.PixelHeight);

            // The first decode read from the stream, so it is rewound for the second decode to
            // start at the first byte.
            bmp.Seek(0);
            await newwriteablebitmap.SetSourceAsync(bmp);

            return newwriteablebitmap;



        }

        public static BitmapImage ToBitmapImage(this Windows.Graphics.Imaging.ImageStream img)
        {
            try
            {

                BitmapImage bmp = new BitmapImage();
                // Rewinds before decoding so the image is read from its first byte.
                img.Seek(0);
                bmp.SetSource(img);

                return bmp;
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }


        /// <summary>
        /// Opens the file and decodes it into a BitmapImage through ToBitmapImage.
        /// </summary>
        public static async Task<BitmapImage> LoadAsset(this StorageFile file)
        {
            try
            {
                IRandomAccessStream s = await file.OpenAsync(FileAccessMode.Read);
                return s.ToBitmapImage();



            }
            catch (Exception ex)
            {
                throw ex;

            }

        }


    }


}
