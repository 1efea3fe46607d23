/*
 * Hosts the payment web page in a WebView and turns the page's script notifications into a single
 * completion event. On load it navigates to the configured URL and shows a loading bar until
 * navigation completes, and a failed navigation ends the flow as an error. HandleNotifications
 * parses each ScriptNotify message and dispatches on its method: paymentInit, sendSMS,
 * statusChange or close. TriggerCompleted raises the static Completed event at most once and
 * prefers args saved from a success status. The hardware back button is intercepted and cancels
 * the flow unless a recent status change has disabled it for a while.
 */
using System;
using Windows.Phone.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using RennoNo.model;
using RennoNo.lib;
using RennoNo.lib.wutlar;
using Windows.ApplicationModel.Chat;
using System.Threading.Tasks;
using Windows.Foundation;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.Xaml.Controls.Primitives;

namespace RennoNo
{
    internal sealed partial class ZenbedorBrowser
    {
        /// <summary>
        /// The event is static, so its subscribers outlive any one page instance, and
        /// TriggerCompleted raises it only while someone is subscribed.
        /// </summary>
        public static event EventHandler<PaymentCompletedArgs> Completed;

        //Args over all the previous args, when Success was observed from payment callback
        private PaymentCompletedArgs SuccessArgs = null;
        /// <summary>
        /// Set once Completed has been raised, so that later close, back or success paths do not
        /// raise it again.
        /// </summary>
        private bool CompletedEventTriggered = false;
        /// <summary>
        /// Stays false between a DisableBackButtonFor call and its timer callback.
        /// </summary>
        private bool BackButtonAllowed = true;

        /// <summary>
        /// The current timer is kept so that a newer disable request can cancel it.
        /// </summary>
        private CrossPlatformTimer BackButtonEnableTimer = null;


        /// <summary>
        /// The session is captured when the page is constructed, and every event logged by this
        /// page goes to that session.
        /// </summary>
        private PaymentSession Session = Wutlar.CurrentSession;

        public ZenbedorBrowser()
        {

            InitializeComponent();

            ZenbedorWebBrowser.Loaded += BrowserLoaded;
            ZenbedorWebBrowser.NavigationCompleted += BrowserNavigationCompleted;
            // BackPressed is a static hardware event, and this handler is removed only after a
            // back press has been accepted.
            HardwareButtons.BackPressed += BackPressed;
        }

        private void DisableBackButtonFor(double seconds)
        {
            // Cancelling the earlier timer stops its callback from re-enabling back too soon. With
            // two status changes 2 s apart, back comes back 3 s after the second one.
            if (BackButtonEnableTimer != null)
                BackButtonEnableTimer.Cancel();


            BackButtonAllowed = false;
            BackButtonEnableTimer = new CrossPlatformTimer(EnableBackButtonCallback, seconds);
        }

        private void EnableBackButtonCallback()
        {
            BackButtonAllowed = true;
        }

        private async void BrowserLoaded(object sender, RoutedEventArgs e)
        {
            // ScriptNotify is subscribed before navigating so that the page's first notifications
            // are not missed.
            ZenbedorWebBrowser.ScriptNotify += HandleNotifications;

            // The configured URL must be absolute, or the Uri constructor throws.
            var uri = new Uri(Payment2.ViewModel.URL, UriKind.Absolute);

            Wutlar.AddEvent(Session, "payment_window.opening.started", new string[] { "uri", uri.AbsoluteUri });

            ZenbedorWebBrowser.Navigate(uri);

            // The browser stays hidden behind the loading bar until BrowserNavigationCompleted
            // reports success or failure.
            loadingBar.Visibility = Visibility.Visible;
            ZenbedorWebBrowser.Visibility = Visibility.Collapsed;
        }

        #region LoadStrips
        private void GenericNavigationFailed(string errorMessage, Uri uri=null)
        {
			// The uri is added to the logged parameters only when one is supplied.
			string extra_params = uri == null ? JsonSerializer.KeyVals(new string[] { "reason", errorMessage }) : JsonSerializer.KeyVals(new string[] { "reason", errorMessage, "uri", uri.AbsoluteUri });
            Wutlar.AddEvent(Session, "payment_window.opening.failed", extra_params);
            // Every navigation failure is routed through cancellation, so it ends the whole
            // payment flow with an error result.
            GenericNavigationCancelled(errorMessage);
        }

        private void GenericNavigationSucceeded()
        {
            Wutlar.AddEvent(Session, "payment_window.opening.succeeded", "");
            loadingBar.Visibility = Visibility.Collapsed;
            ZenbedorWebBrowser.Visibility = Visibility.Visible;
        }


        private void GenericNavigationCancelled(string reason)
        {
            loadingBar.Visibility = Visibility.Collapsed;
            ZenbedorWebBrowser.Visibility = Visibility.Collapsed;


            // If completion was already triggered, this call only hides the UI.
            TriggerCompleted(PaymentCompletedArgs.FromError(reason, true));
        }

        /// <summary>
        /// Should be called exactly once to trigger completion of the whole payment event flow
        /// And close the UI. Examples: user pressing back as a cancel gesture or payment callback
        /// Issuing "close" command after successful completion triggers this as well.
        /// </summary>
        /// <param name="args">parameters used to construct the event</param>
        private void TriggerCompleted(PaymentCompletedArgs args)
        {
            // With no subscriber nothing is logged and the flag stays false, so a later call can
            // still complete once someone subscribes.
            if (Completed != null && !CompletedEventTriggered)
            {
                // Saved success args override the cause of closing. For example, back pressed
                // after an ok status still reports ok rather than a "Back pressed" error.
                var successArgs = SuccessArgs != null ? SuccessArgs : args;

                Wutlar.AddEvent(Session, "payment_window.closing.started", new string[] { "error_message", successArgs.error_message });

                // The flag is set before the event is raised, so any re-entrant call from a
                // subscriber is ignored.
                CompletedEventTriggered = true;

                Wutlar.AddEvent(Session, "payment.completed_event_triggering.started", new string[] { "status", successArgs.status, "amount", successArgs.amount });

                //This triggers the async completion flow to get full list of completed payments
                Completed(this, successArgs);
            }
        }

        /// <summary>
        /// Called when webview navigation is done
        /// </summary>
        private void BrowserNavigationCompleted(WebView sender, WebViewNavigationCompletedEventArgs e)
        {
            if (e.IsSuccess)
            {
                GenericNavigationSucceeded();
            }
            else
            {
                // The WebView error status name becomes the failure reason that the completion
                // args carry.
                GenericNavigationFailed(e.WebErrorStatus.ToString(), e.Uri);
            }
        }
        #endregion


        #region NavigationAndPageFlow

        private void BackPressed(object sender, BackPressedEventArgs e)
        {
            //Always prevent the page from automatically going back
            e.Handled = true;

            // Only an accepted press unsubscribes, and until then every press stays handled here
            // and cannot navigate the page back.
            if (GenericBackKeyPress())
            {
                HardwareButtons.BackPressed -= BackPressed;
            }
        }

        private bool GenericBackKeyPress()
        {
            if (BackButtonAllowed)
            {
                // The reason "Back pressed" is replaced by SuccessArgs if a success status arrived
                // earlier.
                GenericNavigationCancelled("Back pressed");
            }

            return BackButtonAllowed;
        }
        #endregion

        #region Frame methods

        protected override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }

        protected override void OnNavigatingFrom(Windows.UI.Xaml.Navigation.NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
        }
        #endregion
        #region PaymentMethods

        private async void HandleNotifications(object sender, NotifyEventArgs e)
        {

            try
            {

                // Any method other than the four handled here still runs ActionGetArgs, which can
                // end the flow or store the country, and then does nothing more.
                var response = ResponseParser.deserializeString(e.Value);

                if (response.method == "paymentInit")
                {
                    ActionInitPayment(response);
                }
                else
                {
                    //If not init, let's populate the result fields
                    var args = ActionGetArgs(response);

                    // A null result means ActionGetArgs found no public_id and has already ended
                    // the flow as a failure.
                    if (args != null)
                    {

                        if (response.method == "sendSMS")
                        {
                            // The call is awaited so that the ArgumentException for missing
                            // content or shortcode reaches the catch below.
                            await ActionStartSMSPayment(response);
                        }
                        else if (response.method == "close")
                        {
                            ActionClose(args);
                        }
                        else if (response.method == "statusChange")
                        {
                            //Prevent the user from accidentally pressing back
                            DisableBackButtonFor(3);

                            Wutlar.AddEvent(Session, "callback_handling.statuschange.started", new string[] { "status", args.status, "retry", args.retry ? "true" : "false" });

							// Only a known status other than failed counts as handled. For
							// example, pending with retry queues a pending payment without
							// completing, while ok with retry queues it and then completes after
							// the success delay.
							if (args.status != null && args.status != PaymentStatuses.failed)
                            {
                                if (args.retry)
                                {
                                    // A payment is queued for later checking only when the page
                                    // sets retry.
                                    ActionAddPendingPayment(args);
                                }

                                Wutlar.AddEvent(Session, "callback_handling.statuschange.succeeded", "");
                                

								if (args.status == PaymentStatuses.ok || args.status == PaymentStatuses.failed)
                                {
                                    await ActionPaymentSucceeded(args);
                                }
                            }
                            else
                            {
                                Wutlar.AddEvent(Session, "callback_handling.statuschange.failed", new string[] { "status", args.status });
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Every exception, including one from the SMS step, is only logged here, so the
                // flow is not completed and the page stays open.
                string errorMessage = string.Format("Failed handling notification from payment web: {0}", exception.Message);

                Wutlar.AddEvent(Session, "callback_handling.failed", errorMessage);

               
            }

            return;
        }


        private void ActionInitPayment(ZenbedorWebResponse2 r)
        {
            var public_id = r.GetValue("public_id");

            Wutlar.AddEvent(Session, "callback_handling.init.started", new string[] { "public_id", public_id });

            // A paymentInit message without a public_id ends the flow as a navigation failure.
            if (string.IsNullOrEmpty(public_id))
            {
                Wutlar.AddEvent(Session, "callback_handling.init.failed", new string[] { "error_message", "paymentInit call from payment web did not send a public_id" });

                GenericNavigationFailed("Browser navigation failed", null);

            }
            else
            {
                // Later messages and pending-payment records use this stored id.
                Payment2.CurrentPaymentPublicID = public_id;
                Wutlar.AddEvent(Session, "callback_handling.init.succeeded", "");
            }
        }

        private PaymentCompletedArgs ActionGetArgs(ZenbedorWebResponse2 r)
		{
            var args = PaymentCompletedArgs.FromParams(r.data, Payment2.CurrentPaymentPublicID);

			// This is the web page trying to be smart filling in the
			// public_id before initPayment with js.
            if (args.public_id == null)
            {
                GenericNavigationFailed("Browser navigation failed, Payment was not started from the web widget", null);

                return null;
            }

			// The country is saved whenever the page sends one, whatever the status turns out to
			// be.
			if (args.country != null)
			{
				PaymentStorage.SetPaymentCountry(args.country);
			}
            
            //The currently used product ID is set from remote calls and used by events
            args.product_id = Payment2.CurrentPaymentProductID;

            return args;
        }

        private void ActionClose(PaymentCompletedArgs args)
        {
			// In case of web browser error
            if (args.status == null)
            {
				// Consider the payment pending if we can find it, otherwise cancelled
                var pendingPayment = PaymentStorage.GetPendingPayment(Payment2.CurrentPaymentPublicID);

                // A stored pending status wins. For example, after sendSMS queued a pending
                // record, a close with no status completes as pending rather than cancelled.
                if (pendingPayment != null && !string.IsNullOrEmpty(pendingPayment.status))
                {
                    args.status = pendingPayment.status;
                }
                else
                {
                    args.status = PaymentStatuses.cancelled;
                }

            }

			// Every close overwrites the error message, even when the page also supplied a status.
			args.error_message = "Close requested by user";

            TriggerCompleted(args);
        }

        private void ActionAddPendingPayment(PaymentCompletedArgs args)
        {
            // An existing record for this id is left as it is, so a repeated statusChange does not
            // overwrite its status.
            var pendingPayment = PaymentStorage.GetPendingPayment(Payment2.CurrentPaymentPublicID);

            //Add if it does not exist
            if (pendingPayment == null)
            {
                pendingPayment = new PendingPayment2();

                Wutlar.AddEvent(Session, "payment.queue_as_pending.started", new string[] { "public_id", Payment2.CurrentPaymentPublicID });

                pendingPayment.public_id = Payment2.CurrentPaymentPublicID;
                pendingPayment.product_id = Payment2.CurrentPaymentProductID;
                pendingPayment.status = args.status;
                pendingPayment.retry = true;


                PaymentStorage.AddPendingPayment(pendingPayment);

                Wutlar.AddEvent(Session, "payment.queue_as_pending.succeeded", "");
            }
        }

        private async Task ActionPaymentSucceeded(PaymentCompletedArgs args)
        {
            // Saved even if completion already ran, so that any later TriggerCompleted call would
            // report these args.
            SuccessArgs = args;

            //Give the user a few seconds to see the success screen
            //before proceeding with the UI
            if (!CompletedEventTriggered)
            {
                // Back is re-enabled so that the user can leave the success screen early, and that
                // back press completes with these saved args.
                BackButtonAllowed = true;

                // If back was pressed during the delay, the flag is already set and this
                // TriggerCompleted does nothing.
                await Task.Delay(TimeSpan.FromSeconds(Payment2.ViewModel.showSuccessSeconds));
                TriggerCompleted(args);
            }
        }

        private async Task ActionStartSMSPayment(ZenbedorWebResponse2 response)
        {

            //If we've already got an important result, don't send an SMS anymore
            if(!Payment2.ZenbedorBrowserVisible())
            { 
                // Returning here also skips the pending-payment record below.
                return;
            }

            var body = response.GetValue("content");
            var receiver = response.GetValue("shortcode");

            Wutlar.AddEvent(Session, "callback_handling.sendsms.started", new string[] { "content", body, "shortcode", receiver });

            // Registering the pending payment in case of failure after returning to the application
            var pendingPayment = new PendingPayment2();
            // The pending record is stored before content and shortcode are checked, so a message
            // that then throws still leaves a pending payment.
            pendingPayment.public_id = Payment2.CurrentPaymentPublicID;
            pendingPayment.status = PaymentStatuses.pending;
            pendingPayment.retry = true;
            var paymentFromPaymentStorage = pendingPayment;
            PaymentStorage.AddPendingPayment(paymentFromPaymentStorage);

            #region CheckingIncomingData
            // The failure is logged once, and then the first missing value determines which
            // exception is thrown.
            if (body == null || receiver == null)
            {
                Wutlar.AddEvent(Session, "callback_handling.sendsms.failed", "content or shortcode was null");
            }

            if (body == null)
            {
                throw new ArgumentException("Message body must be set", "body");
            }

            if (receiver == null)
            {
                throw new ArgumentException("Message receiver must be set", "receiver");
            }
            #endregion

            var message = new ChatMessage();
            message.Body = body;
            message.Recipients.Add(receiver);

            #region Sendsms
            // This only opens the SMS composer for the user, so the success event logged next does
            // not show that a message was actually sent.
            await ChatMessageManager.ShowComposeSmsMessageAsync(message);
            #endregion

            Wutlar.AddEvent(Session, "callback_handling.sendsms.succeeded", receiver);
		}

        #endregion
    }
}
