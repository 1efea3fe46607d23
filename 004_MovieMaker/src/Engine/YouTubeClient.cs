/*
 * Uploads a StorageFile to YouTube as a private video, across a sign-in step that may finish later
 * through a web-authentication continuation. UploadVideo stores the title, description, tags and
 * file in fields, sets a pending flag, then signs in. When sign-in succeeds at once, it calls
 * ContinueWebAuthentication itself; otherwise a caller passes the continuation arguments there
 * later. ContinueWebAuthentication consumes the pending flag, picks a category, starts a
 * background upload and reports through OnProgress and UploadFinished, so upload results arrive
 * only through these events.
 */
using MovieMaker.Engine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ralrevia.Base;
using Windows.ApplicationModel.Activation;
using Windows.Networking.BackgroundTransfer;
using Windows.Storage;
using YouTubeEngine.Services;
using YouTubeEngine.Services.Model;

namespace MovieMaker.Engine
{
    public class YouTubeClient : global::Ralrevia.Base.Base
    {
        /// <summary>
        /// Upload the video to YouTube
        /// </summary>
        /// <param name="file"></param>
        /// <param name="uploadIfWasLogged">Upload the video if the user was previously logged</param>
        public async Task<bool> UploadVideo(StorageFile file, bool uploadIfWasLogged = true, string title = "", string description = "", List<string> tags = null, System.Threading.CancellationTokenSource m_cancelationTokenSource = null)
        {
            // The return value reports only whether sign-in succeeded, not whether the upload did.
            try
            {
                _title = title;
                _description = description;
                _tags = tags;
                // Marks an upload as pending so a later ContinueWebAuthentication call knows to
                // send destinationFile.
                WasUploading = true;
                destinationFile = file;
                bool wasLogged = await YouTubeService.Istance.LoginAsync();
                if (wasLogged && uploadIfWasLogged)
                    ContinueWebAuthentication(null, m_cancelationTokenSource);
                return wasLogged;
            }
            catch (Exception ex)
            {
                RaiseError(ex, severity: SeverityType.Sev_Critical);
                if (UploadFinished != null)
                    UploadFinished(this, new ValueEventArgs<bool>(false));
                return false;
            }
        }
        /// <summary>
        /// Continue upload after authentication
        /// </summary>       
        public async void ContinueWebAuthentication(WebAuthenticationBrokerContinuationEventArgs args, System.Threading.CancellationTokenSource m_cancelationTokenSource)
        {
            // Being async void, this cannot be awaited, so its outcome comes only through
            // UploadFinished; a null args skips Finalize when sign-in has already completed.
            try
            {
                if (args != null)
                    await YouTubeService.Istance.Finalize(args);
                if (WasUploading)
                {
                    BackgroundUploader uploader = new BackgroundUploader();
                    // Cleared before the following awaits so a repeated continuation does not
                    // upload the same file twice.
                    WasUploading = false;
                    // Falls back to category "1" if the lookup throws, returns null, or returns an
                    // empty list, since First on an empty sequence throws into the inner catch.
                    string categoryID = "1";
                    try
                    {
                        IEnumerable<Category> categories = await YouTubeService.Istance.GetAvailableCategories("US");
                        if (categories != null)
                        {
                            int id = categories.First().Id;
                            categoryID = id.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    if (YouTubeService.Istance.IsUserLoggedIn && destinationFile != null)
                    {
                        YouTubeVideo video = new YouTubeVideo()
                        {
                            Snippet = new VideoSnippet()
                            {
                                CategoryId = categoryID,
                                Description = _description,
                                Tags = _tags != null ? _tags.ToArray() : new string[0],
                                Title = _title
                            },
                            Status = new VideoStatus()
                            {
                                Embeddable = true,
                                License = "youtube",
                                PrivacyStatus = "private"
                            }

                        };
                        UploadOperation uploadOperation = await YouTubeService.Istance.Upload(destinationFile, uploader, video, new YouTubeUploadOptions()
                        {
                            Stabilize = true,
                            AutoLevels = true,
                            NotifySubscribers = true,
                        });
                        var progressCallback = new Progress<UploadOperation>(Handler);
                        // Without a caller token the upload cannot be cancelled; Progress invokes
                        // Handler on the context captured when it was created.
                        var cancellationToken = m_cancelationTokenSource != null ? m_cancelationTokenSource.Token : CancellationToken.None;
                        await uploadOperation.StartAsync().AsTask(cancellationToken, progressCallback);
                        if (UploadFinished != null)
                            UploadFinished(this, new ValueEventArgs<bool>(true));
                    }
                    else
                    {
                        RaiseError(new Exception("Logon error, please enter your Google Account and verify if Movie Maker is on the allowed app list."), severity: SeverityType.Sev_Critical);
                        if (UploadFinished != null)
                            UploadFinished(this, new ValueEventArgs<bool>(false));
                    }
                }
            }
            catch (Exception ex)
            {
                // A cancelled upload still reports UploadFinished(false) but is not raised as an
                // error.
                if(ex.GetType()!=typeof(TaskCanceledException))
                    RaiseError(ex, severity: SeverityType.Sev_Critical);
                if (UploadFinished != null)
                    UploadFinished(this, new ValueEventArgs<bool>(false));
            }
            finally
            {
                // Runs on every path, so listeners see a final 100 even after failure, after
                // cancellation, or when no upload was pending.
                if (OnProgress != null)
                    OnProgress(this, new ValueEventArgs<double>(100));
            }
        }


        public event EventHandler<ValueEventArgs<double>> OnProgress;
        public event EventHandler<ValueEventArgs<bool>> UploadFinished;
        private string _title;
        private string _description;
        private List<string> _tags;

        private void Handler(UploadOperation uploadOperation)
        {
            double percentSent = 100;
            if (uploadOperation.Progress.TotalBytesToSend > 0)
            {
                // Integer byte arithmetic truncates before the double conversion: 1 of 3 bytes
                // gives 33, and 512 of 2048 gives 25. No progress is reported while the total is
                // still zero.
                percentSent = uploadOperation.Progress.BytesSent * 100 / uploadOperation.Progress.TotalBytesToSend;
                if (OnProgress != null)
                    OnProgress(this, new ValueEventArgs<double>(percentSent));
            }
        }
        /// <summary>
        /// destinationFile and WasUploading carry state from UploadVideo across the sign-in round
        /// trip.
        /// </summary>
        private StorageFile destinationFile;
        private bool WasUploading;




    }
}
