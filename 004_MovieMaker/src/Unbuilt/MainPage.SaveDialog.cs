using MovieMaker.Models;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.ApplicationModel.Store;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Media;
using Windows.Media.Capture;
using Windows.Media.Core;
using Windows.Media.Devices;
using Windows.Media.Editing;
using Windows.Media.MediaProperties;
using Windows.Media.Playback;
using Windows.Media.SpeechSynthesis;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System;
using Windows.System.Profile;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using Windows.Graphics.Printing;
using Windows.Media.Transcoding;
using Microsoft.WindowsAzure.MobileServices;
using Windows.Storage.FileProperties;
using Windows.UI.ViewManagement;
using MovieMaker.ViewModels;
using Windows.System.Display;
using Windows.System.UserProfile;
using Windows.UI.Xaml.Input;
using MoviePreviewRenderer;
using MediaClipItemCallback = MovieMaker.Models.MediaClipItemCallback;
using AlneNoSoftware.DataModel;
using EasyHttp.Http;

namespace MovieMaker
{
    public sealed partial class MainPage
    {
        /// <summary>
        /// Names must match visual states defined in the page XAML, since ToString() is passed to
        /// GoToState.
        /// </summary>
        private enum GUIEditorStates
        {
            /// <summary>
            /// Renaming a member, even only its letter case, breaks the match with its visual
            /// state, and GoToState then returns false without switching.
            /// </summary>
            EditorState,
            SubtitleState,
            AddTimerState,
            ApiState,
            TitleState,
            /// <summary>
            /// The members have no explicit values. Reordering them changes their numbers but not
            /// the names passed to GoToState.
            /// </summary>
            RenderingState,
        }
    }
}
