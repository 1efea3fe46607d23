using System;

using System.Net;


using Windows.System.Threading;

using RennoNo.lib;
using RennoNo.lib.wutlar;
using RennoNo.model;

namespace RennoNo
{
    /// <summary>
    /// Checks pending payments against the server's status endpoint and passes final results on to
    /// Payment2.
    /// </summary>
    internal class PaymentPendingService
    {
        private Payment2 mPayment;

        public PaymentPendingService(Payment2 p)
        {
            mPayment = p;
        }

        private void PaymentPendingCallback(IAsyncResult s)
        {
            RennoNo.model.PaymentSession session = null;
            string paymentStatus = null;

            try
            {
                // Responses that arrive while a new payment is on screen are dropped without being
                // read; the payment is checked again on the next poll.
                if (!mPayment.PaymentInProgress)
                {
                    HttpWebResponse response = (s.AsyncState as HTTPRequest).EndGetResponse(s);
                    PendingPayment2 payment = PendingPayment2.Deserialize(response.GetResponseStream());

                    paymentStatus = payment.status;

                    // Payments already removed from storage, for example by a completion that got
                    // there first, are ignored.
                    if (PaymentStorage.PaymentInPendingList(payment) < 0)
                    {
                        return;
                    }

                    if (payment.retry)
                    {
                        // retry_after is read as milliseconds and must convert to an int; a bad
                        // value throws a non-WebException, and this catch does not handle it.
                        ThreadPoolTimer.CreateTimer((t) => ScheduleRetry(payment), TimeSpan.FromMilliseconds(Convert.ToInt32(payment.retry_after))); // Delayed repeat call
                        return;
                    }

                    session = Wutlar.GetSession(payment.public_id);
                    Wutlar.AddEvent(session, "payment.status_check.started", "");

                    // status ok or failed means that the payment has been processed
                    if (paymentStatus == PaymentStatuses.ok || paymentStatus == PaymentStatuses.failed)
                    {
                        // Update current session if it exists
                        Wutlar.UpdateStatus(session, paymentStatus);

                        // Only ok and failed are final and reach PaymentCompletedEvent; that call
                        // also removes the payment from storage unless retry is set.
                        PaymentCompletedArgs result = new PaymentCompletedArgs(payment);

                        // Add the product ID if one is found in the list
                        if (session != null)
                        {
                            result.product_id = session.product_id;
                        }

                        mPayment.PaymentCompletedEvent("async", result);
                    }
                    // if the payment was cancelled, update the session status
                    else if (paymentStatus == PaymentStatuses.cancelled)
                    {
                        // Update current session
                        Wutlar.UpdateStatus(session, paymentStatus);
                    }

                    Wutlar.AddEvent(session, "payment.status_check.succeeded", paymentStatus);
                }
            }
            catch (WebException)
            {
                Wutlar.AddEvent(session, "payment.status_check.failed", paymentStatus);
            }

            // Runs after a handled failure too; session may still be null if the response was not
            // read or the payment was no longer stored.
            Wutlar.SendSessionData(session);
        }

        private void ScheduleRetry(PendingPayment2 payment)
        {
            // payment is no longer recognized as a pending payment
            if (PaymentStorage.PaymentInPendingList(payment) < 0)
            {
                return;
            }

            // make sure a new payment does not conflict/prevent polling, but a poll timer has been left running
            if (!mPayment.PaymentInProgress)
            {
                // Send off another check status request
                string checkStatusURL = Payment2.ViewModel.checkStatusBaseURL + payment.public_id + ".json?t=" + DeviceInfo2.TimeStamp;

                HTTPRequest request = new HTTPRequest(checkStatusURL);
                request.BeginGetResponse(new AsyncCallback(PaymentPendingCallback), request);
            }
        }

        internal void PollPendingPayments()
        {
            try
            {
                // The count is read on every pass, because the list can change while the loop
                // runs.
                for (int i = 0; i < PaymentStorage.PendingPayments.Count; i++)
                {
                    PendingPayment2 payment = PaymentStorage.PendingPayments[i];

                    // Start checking pending payments if not retrying them already
                    if (payment == null || payment.status != PaymentStatuses.pending) continue;

                    ScheduleRetry(payment); // Request the poll service to delay an update
                }
            }
            catch (Exception)
            {
                // Unexpected error occured during polling data.pending lists. Clear any unnecessary data.
                PaymentStorage.CleanUpPendingPayments();
            }
        }


    }
}
