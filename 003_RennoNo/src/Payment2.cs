/*
 * Drives a payment through a browser page that temporarily replaces the app's window content. The
 * constructor stores credentials and device data in a lazily created view model shared by every
 * instance, then starts polling stored pending payments. Show and ShowAsync save the current
 * window content, show a ZenbedorBrowser frame and subscribe to its Completed event.
 * PaymentCompletedEvent is reached from that event or from PaymentPendingService status checks; it
 * restores the saved content, raises Completed on the UI thread and signals the wait handle that
 * ShowAsync blocks on. The saved and active frames are static and shared by every instance.
 */
using RennoNo.lib;
using RennoNo.lib.wutlar;
using RennoNo.model;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Core;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace RennoNo
{
    public sealed class Payment2
    {
        internal const bool AutoCheckPendingPayments = true;

        /// <summary>
        /// Created on first access and shared by every Payment2; each constructor overwrites its
        /// credentials.
        /// </summary>
        private static Lazy<MainViewModel2> viewModel = new Lazy<MainViewModel2>(() => { return new MainViewModel2(); });
        public static MainViewModel2 ViewModel {
            get {return viewModel.Value; }
        }

        /// <summary>
        /// Set while the browser is shown, and PaymentPendingService skips status checks while it
        /// is true.
        /// </summary>
        internal bool PaymentInProgress;

        private EventWaitHandle paymentEventWaiter;
        /// <summary>
        /// Passes the result from PaymentCompletedEvent, or from the offline branch, to the
        /// ShowAsync task, which reads it and clears it.
        /// </summary>
        private PaymentCompletedArgs paymentResult;

        private static UIElement mainApplicationFrame;
        private static Frame activePaymentFrame;
        private PaymentPendingService pendingMgr;

        public static string CurrentPaymentPublicID { get; set; }

        public static string CurrentPaymentProductID { get; set; }

        public event EventHandler<PaymentCompletedArgs> Completed;
        public event EventHandler<PaymentCompletedArgs> PaymentCheckCompleted;

        public Payment2(string serviceID, string serviceSecret)
        {
            // AutoReset means each Set releases one WaitOne, after which the handle returns to
            // unsignaled.
            paymentEventWaiter = new EventWaitHandle(false, EventResetMode.AutoReset);

            ViewModel.serviceSecret = serviceSecret;
            ViewModel.serviceID = serviceID;

            UpdateViewModelURLData();

            CurrentPaymentPublicID = null;
            CurrentPaymentProductID = null;
            PaymentInProgress = false;

            pendingMgr = new PaymentPendingService(this);
            // pendingMgr must be created first because PollPendingPayments calls into it.
            PollPendingPayments();

            RennoNo.lib.wutlar.Wutlar.SendSessionData();

            ClearParameters();
        }

        internal void UpdateViewModelURLData()
        {
            ViewModel.userIdentifier = DeviceInfo2.UserId;
            ViewModel.SDKVersion = DeviceInfo2.SDKVersion;
            ViewModel.OSName = DeviceInfo2.OSName;
            ViewModel.OSVersion = DeviceInfo2.OSVersion;
            ViewModel.MobileOperator = DeviceInfo2.MobileOperator;
        }

        internal void PollPendingPayments()
        {
            // Polling starts only when stored pending payments exist.
            if (PaymentStorage.PendingPayments.Count > 0)
            {
                pendingMgr.PollPendingPayments();
            }
        }

        /**
         * PUBLIC INTERFACE
         */
        /// <summary>
        /// Replaces the parameters to be sent with the next <see cref="Show"/> call.
        /// </summary>
        /// <param name="parameters">Collection of KeyValuePairs with parameter names and values</param>
        public void SetParameters(IList<KeyValuePair<string, string>> parameters)
        {
            ViewModel.parameters = parameters;
        }

        internal List<KeyValuePair<string, string>> CopyParameters()
        {
            // Copies the pairs into a new list, so later changes to the view model's list leave
            // the copy unchanged.
            return new List<KeyValuePair<string, string>>(ViewModel.parameters);
        }

        /// <summary>
        /// Set a single parameter to be sent with the next <see cref="Show"/> call.
        /// 
        /// Retains previously added parameters.
        /// </summary>
        /// <param name="key">Parameter key</param>
        /// <param name="value">Parameter value</param>
        public void AddParameter(string key, string value)
        {
            ViewModel.AddParameter(key, value);
        }

        /// <summary>
        /// Clears parameters to be sent with the next <see cref="Show"/> call.
        /// </summary>
        public void ClearParameters()
        {
            // Assigns a new list instead of clearing the old one, so a list passed earlier to
            // SetParameters is left as it was.
            ViewModel.parameters = new List<KeyValuePair<string, string>>();
        }

        #region PaymentClient implementation
        public void Show()
        {
            ShowPaymentBrowser();
        }

        public IAsyncOperation<PaymentCompletedArgs> ShowAsync()
        {
            var task = Task.Run(() =>
            {
                // Reset drops any signal left by an earlier completion that no ShowAsync was
                // waiting for, so this call waits for its own result.
                paymentEventWaiter.Reset();
                ShowPaymentBrowser();
                // Blocks a thread-pool thread, not the UI thread, until PaymentCompletedEvent or
                // the offline branch calls Set.
                paymentEventWaiter.WaitOne();
                var result = paymentResult;
                paymentResult = null;
                return result;
            });

            return task.AsAsyncOperation();
        }

        /// <summary>
        /// Shows the Zenbedor payment window.
        /// </summary>
        private void ShowPaymentBrowser()
        {
            PaymentSession session = Wutlar.BeginSession(CurrentPaymentProductID != null);

            Wutlar.AddEvent(session, "payment.initialization.started", new string[] { "guid", session.guid });
            
            CurrentPaymentPublicID = null;
            

            ViewModel.CountryCode = PaymentStorage.GetPaymentCountry();

            // On this early return Completed is raised with an error and a waiting ShowAsync call
            // gets the same result.
            if (!DeviceInfo2.IsNetworkConnectionAvailable)
            {
                var error = PaymentCompletedArgs.FromError("No Internet connection available", true);
                if (Completed != null)
                {
                    Completed(this, error);
                }
                paymentResult = error;
                paymentEventWaiter.Set();
                return;
            }

            PaymentInProgress = true;
            // Window content can only be changed on the UI thread, and ShowAsync reaches this
            // point from a thread-pool thread.
            ExecuteOnUIThread(() =>
            {
                ZenbedorBrowser.Completed += PaymentCompletedEvent;
                Wutlar.AddEvent(session, "payment.initialization.succeeded", "");

                // Saved so that PaymentCompletedEvent can put the app's own page back.
                mainApplicationFrame = Windows.UI.Xaml.Window.Current.Content;

                activePaymentFrame = new Frame();
                activePaymentFrame.Navigate(typeof(ZenbedorBrowser));
                Windows.UI.Xaml.Window.Current.Content = activePaymentFrame;

                Windows.UI.Xaml.Window.Current.Activate();
            });
        }

        internal void PaymentCompletedEvent(object sender, PaymentCompletedArgs ea)
        {
            PaymentSession session = Wutlar.GetSession(ea.public_id);
            Wutlar.UpdateStatus(session, ea.status);

            PaymentInProgress = false;

            // A payment flagged for retry stays in storage so the pending poll can check it again.
            if (!ea.retry)
            {
                // Remove the payment from the save list
                PaymentStorage.RemovePendingPayment(ea.public_id);
            }

            ExecuteOnUIThread(() =>
            {
                try
                {
                    // The window is restored only when the payment frame is on screen; completions
                    // from background status checks with no open browser skip this step.
                    if (ZenbedorBrowserVisible())
                    {
                        // Removes the event handler that was assigned when the browser was shown
                        ZenbedorBrowser.Completed -= PaymentCompletedEvent;

                        Windows.UI.Xaml.Window.Current.Content = mainApplicationFrame;
                        Windows.UI.Xaml.Window.Current.Activate();

                        Wutlar.AddEvent(session, "payment_window.closing.succeeded", "");
                    }
                }
                catch (Exception e)
                {
                    Wutlar.AddEvent(session, "payment_window.closing.failed", e.Message);
                }
            });

            activePaymentFrame = null;

            if (Completed != null)
            {
                // Raised on the UI thread so that handlers can update the page directly.
                ExecuteOnUIThread(() =>
                {
                    Completed(sender, ea);
                });
            }

            // Stored before Set so that the waiting ShowAsync task reads this result.
            paymentResult = ea;
            paymentEventWaiter.Set();

            Wutlar.AddEvent(session, "payment.completed_event_triggering.succeeded", "");

            Wutlar.SendSessionData(session);

            // Poll pending payments - maybe the user added a new one
            PollPendingPayments();
        }

        internal static bool ZenbedorBrowserVisible()
        {
            // Null until the browser has been shown at least once.
            if (mainApplicationFrame == null)
            {
                return false;
            }

            if (Windows.UI.Xaml.Window.Current.Content == mainApplicationFrame)
            {
                return false;
            }

            // True only when the payment frame itself is the window content.
            return (Windows.UI.Xaml.Window.Current.Content == activePaymentFrame);
        }

        /// <summary>
        /// Runs the action inline when already on the UI thread. Otherwise it queues the action at
        /// Normal priority, and because the method is async void, the caller carries on without
        /// waiting.
        /// </summary>
        internal static async void ExecuteOnUIThread(DispatchedHandler action)
        {
            var viewDispatcher = CoreApplication.MainView.CoreWindow.Dispatcher;
            if (viewDispatcher.HasThreadAccess)
                action();
            else
                await viewDispatcher.RunAsync(CoreDispatcherPriority.Normal, action);
        }
        #endregion
    }
}
