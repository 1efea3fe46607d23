using System;
using System.Linq;
using System.Net.NetworkInformation;
using Windows.Foundation;
using Windows.Globalization.DateTimeFormatting;
using Windows.Media;
using Windows.Media.Capture;
using Windows.Media.Core;
using Windows.Media.MediaProperties;
using Windows.Storage.Pickers;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.Storage;
using Windows.Storage.Streams;
using MovieMaker.Models;
using YouTubeEngine;
using YouTubeEngine.Models;
using YouTubeEngine.Models.JsPlayer;

namespace MovieMaker
{
    public sealed partial class MainPage : Page, IFileOpenPickerContinuable, IFileSavePickerContinuable
    {
        /// <summary>
        /// Starts at TimeSpan.Zero, the beginning of the timeline, so until it is assigned, a
        /// forced play position means playing from the start.
        /// </summary>
        private TimeSpan forcePlayFrom = TimeSpan.Zero;
    }
}
