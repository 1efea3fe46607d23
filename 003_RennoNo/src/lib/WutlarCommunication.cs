/*
 * Uploads stored payment sessions to a server one at a time, each as a JSON HTTP PUT sent
 * asynchronously. A static flag is set when a request is submitted and cleared when the response
 * arrives or any step throws; while it is set, every TryBegin call returns without doing anything.
 * The session being uploaded is kept in a static field that both asynchronous callbacks read.
 * After a 200 response the session is removed from storage and the next eligible one is sent, so
 * the stored queue drains through a chain of callbacks.
 */
using System;
using System.Collections.Generic;
using System.Net;

using RennoNo;

namespace RennoNo.lib {
    internal static class WutlarCommunication {
        private static volatile bool sendingDataInProgress = false;
        private static string mBaseURL;
        /// <summary>
        /// The session currently being uploaded; set in SubmitSendDataRequest and read by
        /// GetStreamComplete and RequestCompleted.
        /// </summary>
        private static model.PaymentSession mPaymentSession;

        public static void TryBeginSendDataToWutlar(string baseURL) {
            if (sendingDataInProgress)
                return;
            mBaseURL = baseURL;
            SendDataToWutlar();
        }

        public static void TryBeginSendDataToWutlar(string baseURL, model.PaymentSession session) {
            if (sendingDataInProgress)
                return;
            mBaseURL = baseURL;
            try {
                SubmitSendDataRequest(session);
            } catch (Exception) {
                sendingDataInProgress = false;
            }
        }

        public static void TryBeginSendDataToWutlar(string baseURL, string publicID) {
            // The lookup matches publicID against mobile_payment_id. When nothing matches, the
            // null session makes SubmitSendDataRequest return without sending.
            TryBeginSendDataToWutlar(baseURL, WutlarStorage.FindItemByPaymentPublicID(publicID));
        }

        private static void SendDataToWutlar() {
            try {
                List<model.PaymentSession> sessions = WutlarStorage.GetItems();
                for (int j = 0; j < sessions.Count; j++) {
                    model.PaymentSession data = sessions[j];
                    // A session without mobile_payment_id has no upload address, so it is dropped
                    // from storage. RemoveItem shrinks the same cached list, so j is stepped back.
                    if (string.IsNullOrEmpty(data.mobile_payment_id)) {
                        WutlarStorage.RemoveItem(data);
                        j--;
                        continue;
                    }
                    // A pending session with no events has nothing new to report and is skipped.
                    if (data.status == PaymentStatuses.pending && data.Events.Count == 0)
                        continue;
                    SubmitSendDataRequest(data);
                    // Only the first eligible session is sent here; RequestCompleted starts the
                    // next one after this upload succeeds.
                    break;
                }
            } catch (Exception) {
                sendingDataInProgress = false;
            }
        }

        private static void SubmitSendDataRequest(model.PaymentSession session) {
            if (session == null)
                return;

            sendingDataInProgress = true;
            mPaymentSession = session;

            // For example, mBaseURL "B/" and id "42" give "B/42/stats".
            HTTPRequest request = new HTTPRequest(string.Format("{0}{1}/stats", mBaseURL, mPaymentSession.mobile_payment_id));
            request.Method = "PUT";
            request.ContentType = "application/json";
            request.Accept = "application/json";
            request.BeginGetRequestStream(new AsyncCallback(GetStreamComplete), request);
        }

        private static void GetStreamComplete(IAsyncResult asynchronousResult) {
            try {
                var request = asynchronousResult.AsyncState as HTTPRequest;
                using (var postStream = request.EndGetRequestStream(asynchronousResult)) {

                    // If Serialize fails it returns null, and the Length read throws; the catch
                    // below then clears the flag.
                    byte[] byteArray = mPaymentSession.Serialize();
                    postStream.Write(byteArray, 0, byteArray.Length);
                    postStream.Flush();
                }
                request.BeginGetResponse(new AsyncCallback(RequestCompleted), request);
            } catch (Exception) {
                sendingDataInProgress = false;

            }
        }

        private static void RequestCompleted(IAsyncResult s) {
            // The flag is cleared before the status is checked. After a failure or a non-200
            // response, the session stays stored, and a later TryBegin call can send it again.
            sendingDataInProgress = false;
            try {
                var request = s.AsyncState as HTTPRequest;
                var response = request.EndGetResponse(s);
                var responseFromServer = (HttpWebResponse)response;
                HttpStatusCode headerCode = responseFromServer.StatusCode;
                if ((int)headerCode == 200) {
                    WutlarStorage.RemoveItem(mPaymentSession);
                    // ClearEvents saves the session back into storage. A pending session therefore
                    // stays queued with an empty event list, and SendDataToWutlar skips it until
                    // new events arrive.
                    if (mPaymentSession.status == PaymentStatuses.pending)
                        mPaymentSession.ClearEvents();
                    if (WutlarStorage.GetItems().Count > 0)
                        SendDataToWutlar();
                }
            } catch (Exception) {
            }
        }
    }
}
