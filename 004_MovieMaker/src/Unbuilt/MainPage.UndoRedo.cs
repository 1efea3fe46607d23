using MovieMaker.Microphone;
using Lumia.Imaging;
using Microsoft.WindowsAzure.MobileServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Microsoft.Xaml.Interactivity;
using System.Net.NetworkInformation;

namespace MovieMaker
{
    /// <summary>
    /// Pagina principale dell'applicazione
    /// </summary>
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        #region base image methods

        /// <summary>
        /// The element is rendered at its current on-screen size and encoded into the caller's
        /// stream with the given codec. The caller owns the stream and must dispose it.
        /// </summary>
        public async Task<RenderTargetBitmap> WriteableBitmapToStorageFile(FrameworkElement uielement, IRandomAccessStream stream, Guid encoderId)
        {

            var screenshot = new RenderTargetBitmap();
            

            await screenshot.RenderAsync(uielement);


            var pixelBuffer = await screenshot.GetPixelsAsync();

            // The logical DPI is written as the image resolution metadata. It does not change the
            // pixel dimensions.
            float dpi = DisplayInformation.GetForCurrentView().LogicalDpi;

            BitmapEncoder encoder = await BitmapEncoder.CreateAsync(encoderId, stream);

            //get pixels from rendered bitmap

            encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Straight, (uint)screenshot.PixelWidth, (uint)screenshot.PixelHeight, dpi, dpi, pixelBuffer.ToArray());

            //flush to storage file
            await encoder.FlushAsync();

            // The rendered bitmap is returned so the caller can show it without rendering again.
            return screenshot;
        }

        #endregion
    }
}
