/*
 * Decodes, crops, scales, squares, blends and re-encodes images held in WinRT random-access
 * streams or storage files. Most helpers follow the same path: a BitmapDecoder reads the input
 * stream, a BitmapTransform describes the crop and scale, and a BitmapEncoder writes the result.
 * That result goes either into a new in-memory stream by transcoding, or from raw BGRA8 pixels
 * into a file. Crop, Resize, CropAndResize, SquareImage and AddBorder return null on failure,
 * while LoadImage, SaveBitmapAsync and BlendBitmapAsync let the exception reach the caller. The
 * methods read and write no shared state, so they need no particular call order.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Imaging;

namespace MovieMaker
{
    /// <summary>
    /// image manipulation (crop, resize)
    /// uses see https://msdn.microsoft.com/en-us/library/windows/apps/xaml/mt179725.aspx?cs-save-lang=1&cs-lang=csharp#code-snippet-1
    /// </summary>
    public static class ImageManipulator
    {
        static InMemoryRandomAccessStream ras = new InMemoryRandomAccessStream();

        /// <summary>
        /// load image from file and return as BitmapImage
        /// </summary>
        /// <param name="imageFilePath"></param>
        /// <returns></returns>
        public static async Task<BitmapImage> LoadImage(string imageFilePath)
        {
            try
            {
                // The path must be an absolute path the app is allowed to open; a missing or
                // unreachable file makes this throw, and the exception propagates to the caller.
                var file = await StorageFile.GetFileFromPathAsync(imageFilePath);
                var stream = await file.OpenAsync(Windows.Storage.FileAccessMode.Read);
                var bitmapImage = new BitmapImage();
                bitmapImage.SetSource(stream);

                return bitmapImage;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// encode an image stream into a StorageFile
        /// </summary>
        /// <param name="imageData"></param>
        /// <param name="destFile"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        public async static Task<IRandomAccessStream> SaveBitmapAsync(IRandomAccessStream imageData, StorageFile destFile, BitmapTransform transform = null)
        {
            try
            {
                // Extract pixels from the image stream
                BitmapDecoder decoder = await BitmapDecoder.CreateAsync(imageData);
                // The output size starts as the decoded size and is replaced when a transform is
                // given: a nonzero Bounds dimension wins, otherwise the scaled dimension is used.
                // For example, Bounds.Width 0 and ScaledWidth 320 give a 320-pixel-wide output,
                // matching the buffer that GetPixelDataAsync produces with the same transform.
                uint imageWidth = decoder.PixelWidth;
                uint imageHeight = decoder.PixelHeight;
                // Without a transform an empty one is used, so the pixels come back at the decoded
                // size.
                if (transform == null) transform = new BitmapTransform();
                else
                {
                    if (transform.Bounds.Width != 0) { imageWidth = transform.Bounds.Width; }
                    else { imageWidth = transform.ScaledWidth; }
                    if (transform.Bounds.Height != 0) { imageHeight = transform.Bounds.Height; }
                    else { imageHeight = transform.ScaledHeight; }
                }

                PixelDataProvider pixelData = await decoder.GetPixelDataAsync(
                    BitmapPixelFormat.Bgra8,
                    BitmapAlphaMode.Premultiplied,
                    transform,
                    ExifOrientationMode.IgnoreExifOrientation,
                    ColorManagementMode.DoNotColorManage);
                // The detached buffer holds four bytes per pixel in BGRA8 with premultiplied
                // alpha, and it is encoded below with that same format and alpha mode, so no
                // conversion happens between decode and encode.
                byte[] sourcePixels = pixelData.DetachPixelData();

                // Encode pixels into StorageFile
                using (var fileStream = await destFile.OpenAsync(FileAccessMode.ReadWrite))
                {
                    var encoderId = BitmapEncoder.JpegEncoderId;
                    // The encoder is picked from the destination extension compared in lower case,
                    // so .PNG and .png both give PNG; .bmp gives BMP, and anything else, including
                    // .jpg, falls back to JPEG.
                    switch (destFile.FileType.ToLower())
                    {
                        case ".png":
                            encoderId = BitmapEncoder.PngEncoderId;
                            break;
                        case ".bmp":
                            encoderId = BitmapEncoder.BmpEncoderId;
                            break;
                        default:
                            encoderId = BitmapEncoder.JpegEncoderId;
                            break;
                    }

                    BitmapEncoder encoder = await BitmapEncoder.CreateAsync(encoderId, fileStream);

                    // Resolution is copied from the source decoder so the saved file keeps the
                    // original DPI.
                    encoder.SetPixelData(
                        BitmapPixelFormat.Bgra8,
                        BitmapAlphaMode.Premultiplied,
                        imageWidth,
                        imageHeight,
                        decoder.DpiX,
                        decoder.DpiY,
                        sourcePixels);

                    await encoder.FlushAsync();

                    // After flushing, the whole file content is copied from offset 0 into a fresh
                    // memory stream and rewound. The caller therefore gets a readable copy from
                    // its start that outlives the file stream closed at the end of the using
                    // block.
                    var resultStream = new InMemoryRandomAccessStream();
                    await RandomAccessStream.CopyAsync(fileStream.GetInputStreamAt(0), resultStream);
                    resultStream.Seek(0);
                    return resultStream;
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception carrying only the original message,
                // prefixed with the method name.
                throw new Exception("SaveBitmapAsync error: " + ex.Message);
            }
        }

        /// <summary>
        /// Crop a RandomAccessStream image
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static async Task<InMemoryRandomAccessStream> Crop(IRandomAccessStream sourceFile, uint x, uint y, uint width, uint height)
        {
            try
            {
                BitmapDecoder decoder = await BitmapDecoder.CreateAsync(sourceFile);
                var stream = new InMemoryRandomAccessStream();

                // Transcoding reuses the decoder's format, so the cropped stream is encoded the
                // same way as the source; a PNG input stays PNG.
                var encoder = await BitmapEncoder.CreateForTranscodingAsync(stream, decoder);
                encoder.BitmapTransform.Bounds = new BitmapBounds()
                {
                    X = x,
                    Y = y,
                    Height = height,
                    Width = width
                };

                // Nothing is written to the memory stream until FlushAsync, which applies the
                // transform and encodes in one step.
                await encoder.FlushAsync();

                return stream;
            }
            catch (Exception)
            {
                // Any exception from decoding, the bounds or flushing yields null, so callers must
                // test the result.
                return null;
            }
        }

        /// <summary>
        /// Resize a RandomAccessStream image
        /// </summary>
        /// <param name="fileStream"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static async Task<InMemoryRandomAccessStream> Resize(IRandomAccessStream fileStream, int width, int height)
        {
            try
            {
                BitmapDecoder decoder = await BitmapDecoder.CreateAsync(fileStream);
                var stream = new InMemoryRandomAccessStream();

                var encoder = await BitmapEncoder.CreateForTranscodingAsync(stream, decoder);
                // Both axes are set independently, so a 1920x1080 image resized to 500x500 is
                // stretched rather than letterboxed.
                encoder.BitmapTransform.ScaledWidth = (uint)width;
                encoder.BitmapTransform.ScaledHeight = (uint)height;
                encoder.BitmapTransform.InterpolationMode = BitmapInterpolationMode.Fant; //this is the best quality available.

                await encoder.FlushAsync();

                return stream;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// crop and resize
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static async Task<InMemoryRandomAccessStream> CropAndResize(IRandomAccessStream sourceFile, uint x, uint y, uint cropWidth, uint cropHeight, int scaleWidth, int scaleHeight)
        {
            try
            {
                BitmapDecoder decoder = await BitmapDecoder.CreateAsync(sourceFile);
                var stream = new InMemoryRandomAccessStream();

                var encoder = await BitmapEncoder.CreateForTranscodingAsync(stream, decoder);
                // The transform scales before it crops, so x, y, cropWidth and cropHeight refer to
                // the image already scaled to scaleWidth by scaleHeight. For example, scaling
                // 1000x1000 to 500x500 and cropping 0,0,250,250 yields the top-left quarter of the
                // original.
                encoder.BitmapTransform.Bounds = new BitmapBounds()
                {
                    X = x,
                    Y = y,
                    Height = cropHeight,
                    Width = cropWidth
                };

                encoder.BitmapTransform.ScaledWidth = (uint)scaleWidth;
                encoder.BitmapTransform.ScaledHeight = (uint)scaleHeight;

                await encoder.FlushAsync();

                return stream;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// convert rectangle image to square image (crop)
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <returns></returns>
        public static async Task<InMemoryRandomAccessStream> SquareImage(IRandomAccessStream sourceFile)
        {
            try
            {
                BitmapDecoder decoder = await BitmapDecoder.CreateAsync(sourceFile);
                var stream = new InMemoryRandomAccessStream();

                var encoder = await BitmapEncoder.CreateForTranscodingAsync(stream, decoder);
                // Already-square images get no bounds and are transcoded unchanged.
                if (decoder.PixelWidth != decoder.PixelHeight)
                {
                    BitmapBounds bounds = new BitmapBounds();
                    if (decoder.PixelWidth > decoder.PixelHeight)
                    {
                        bounds.Height = decoder.PixelHeight;
                        bounds.Width = decoder.PixelHeight;
                        // For a landscape image the side is the height and the crop is centred
                        // horizontally: 1920x1080 gives X = 960 - 540 = 420, keeping columns 420
                        // to 1499. Integer division rounds each half down, so an odd difference
                        // leaves one extra column on the right, as with 101x50 keeping columns 25
                        // to 74.
                        bounds.X = (uint)(decoder.PixelWidth / 2 - decoder.PixelHeight / 2);
                        bounds.Y = 0;
                    }
                    else
                    {
                        bounds.Height = decoder.PixelWidth;
                        bounds.Width = decoder.PixelWidth;
                        bounds.X = 0;
                        // Portrait images mirror this by keeping the full width and centring
                        // vertically, so 1080x1920 gives Y = 420.
                        bounds.Y = (uint)(decoder.PixelHeight / 2 - decoder.PixelWidth / 2);
                    }
                    encoder.BitmapTransform.Bounds = bounds;
                }

                try
                {
                    // A flush failure is caught here, so the method still returns the memory
                    // stream, whatever it holds, instead of null.
                    await encoder.FlushAsync();
                }
                catch (Exception ex)
                {
                    var s = ex.ToString();
                }

                return stream;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// transparent border margin
        /// </summary>
        /// <param name="imageStream"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static async Task<InMemoryRandomAccessStream> AddBorder(IRandomAccessStream imageStream, int width, int height)
        {
            try
            {
                // The image is rendered through a XAML Image control, and creating a XAML control
                // requires the UI thread.
                Windows.UI.Xaml.Controls.Image image = new Windows.UI.Xaml.Controls.Image();
                // Stretch.Fill scales the image to exactly width by height without keeping its
                // aspect ratio, and opacity 0.2 makes it render faint.
                image.Stretch = Windows.UI.Xaml.Media.Stretch.Fill;

                image.Width = width;
                image.Height = height;
                image.Source = imageStream.ToImageSource();
                image.Opacity = 0.2;
                image.Visibility = Windows.UI.Xaml.Visibility.Visible;
                image.UpdateLayout();

                // The control is captured as JPEG into a new stream; any failure along the way
                // returns null.
                InMemoryRandomAccessStream ras = await image.CaptureToStreamAsync(Windows.Graphics.Imaging.BitmapEncoder.JpegEncoderId);
                return ras;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Decodes the source and overlay images within the given region and encodes the result as JPEG into destFile
        /// </summary>
        /// <param name="imageData">source image</param>
        /// <param name="imageData2">overlay image</param>
        /// <param name="startPointX">x of the region in the source image</param>
        /// <param name="startPointY">y of the region in the source image</param>
        /// <param name="width">width of the region, 0 for the overlay width</param>
        /// <param name="height">height of the region, 0 for the overlay height</param>
        /// <param name="destFile">file the result is written to</param>
        public static async Task BlendBitmapAsync(IRandomAccessStream imageData, IRandomAccessStream imageData2, uint startPointX = 0, uint startPointY = 0, uint width = 0, uint height = 0, StorageFile destFile = null)
        {
            try
            {
                BitmapDecoder decoderSource = await BitmapDecoder.CreateAsync(imageData);
                BitmapDecoder decoderOverlay = await BitmapDecoder.CreateAsync(imageData2);

                // A zero width or height means the overlay's size, and the region is then clipped
                // to the source. For example, a source 800 wide, startPointX 700 and a 200-wide
                // overlay give width 100.
                if (width == 0) width = decoderOverlay.PixelWidth;
                if (height == 0) height = decoderOverlay.PixelHeight;
                if (startPointX + width > decoderSource.PixelWidth) width = decoderSource.PixelWidth - startPointX;
                if (startPointY + height > decoderSource.PixelHeight) height = decoderSource.PixelHeight - startPointY;

                // The same bounds are applied to both decoders. The overlay pixels therefore come
                // from the same X,Y region of the overlay image, not from its top-left corner, and
                // both buffers are width by height in BGRA8 with straight alpha.
                BitmapTransform bitmapTransform = new BitmapTransform();
                var bounds = new BitmapBounds()
                {
                    X = startPointX,
                    Y = startPointY,
                    Height = height,
                    Width = width
                };
                bitmapTransform.Bounds = bounds;

                PixelDataProvider pixelDataSource = await decoderSource.GetPixelDataAsync(
                    BitmapPixelFormat.Bgra8,
                    BitmapAlphaMode.Straight,
                    bitmapTransform,
                    ExifOrientationMode.IgnoreExifOrientation,
                    ColorManagementMode.ColorManageToSRgb);

                byte[] sourcePixels = pixelDataSource.DetachPixelData();
                PixelDataProvider pixelDataOverlay2 = await decoderOverlay.GetPixelDataAsync(
                    BitmapPixelFormat.Bgra8,
                    BitmapAlphaMode.Straight,
                    bitmapTransform,
                    ExifOrientationMode.IgnoreExifOrientation,
                    ColorManagementMode.ColorManageToSRgb);

                byte[] sourcePixels2 = pixelDataOverlay2.DetachPixelData();

                // Blend the overlay over the source region using the overlay's alpha.
                byte[] blendedPixels = new byte[sourcePixels.Length];
                // For each pixel, every colour channel is a weighted average by the overlay alpha,
                // truncated by integer division: source 200, overlay 0 and alpha 128 give
                // (200*127)/255 = 99. The loop stops at the shorter buffer, and any remaining
                // bytes stay zero.
                for (int i = 0; i + 3 < sourcePixels.Length && i + 3 < sourcePixels2.Length; i += 4)
                {
                    int alpha = sourcePixels2[i + 3];
                    for (int c = 0; c < 3; c++)
                    {
                        blendedPixels[i + c] = (byte)((sourcePixels[i + c] * (255 - alpha) + sourcePixels2[i + c] * alpha) / 255);
                    }
                    // The result keeps the source pixel's alpha; the overlay alpha only weights
                    // the colours.
                    blendedPixels[i + 3] = sourcePixels[i + 3];
                }

                // Encode pixels into StorageFile
                using (var fileStream = await destFile.OpenAsync(Windows.Storage.FileAccessMode.ReadWrite))
                {

                    // The result is always JPEG, whatever destFile's extension, and has the
                    // clipped region's size, not the full source size.
                    BitmapEncoder encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.JpegEncoderId, fileStream);

                    encoder.SetPixelData(
                        BitmapPixelFormat.Bgra8,
                        BitmapAlphaMode.Straight,
                        width,
                        height,
                        decoderSource.DpiX,
                        decoderSource.DpiY,
                        sourcePixels);

                    encoder.SetPixelData(
                        BitmapPixelFormat.Bgra8,
                        BitmapAlphaMode.Straight,
                        width,
                        height,
                        decoderSource.DpiX,
                        decoderSource.DpiY,
                        blendedPixels);

                    await encoder.FlushAsync();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
