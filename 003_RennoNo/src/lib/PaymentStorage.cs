/*
 * Keeps a static in-memory list of pending payments and persists it as DataContract XML through a
 * CrossPlatformStorage. A second storage holds a payment-country string. The list is loaded by a
 * static field initializer, and loading drops entries created more than a day ago. Each add,
 * remove or cleanup that changes the list saves the whole list again. Payments are matched by
 * public_id, and adding one that is already listed replaces it while keeping its first creation
 * time.
 */
using RennoNo.model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;

namespace RennoNo.lib
{
    static class PaymentStorage
    {
        private static CrossPlatformStorage mCountry = null;
        /// <summary>
        /// This null initializer runs before mPending's initializer, which assigns mStorage. If it
        /// were declared after mPending, it would reset the storage to null.
        /// </summary>
        private static CrossPlatformStorage mStorage = null;

        public static IList<PendingPayment2> PendingPayments { get { return mPending; } }
        /// <summary>
        /// LoadPendingPayments assigns mPending itself because SavePendingPayments reads that field
        /// before this initializer finishes.
        /// </summary>
        private static List<PendingPayment2> mPending = LoadPendingPayments();

        private static List<PendingPayment2> LoadPendingPayments()
        {
            mStorage = new CrossPlatformStorage("ZenbedorPendingPaymentsList");
            string contents = mStorage.Contents;

            mPending = (contents == null || contents.Length == 0) ? new List<PendingPayment2>() : Deserialize(contents);

            // Remove old pending payments.

            DateTime oneDayAgo = DateTime.Now.AddDays(-1.0);
            bool removed = false;
            int i;
            // The i-- after RemoveAt makes the next pass check the entry that moved into slot i.
            // For example, with stale entries at 0 and 1, both are removed.
            for (i = 0; i < mPending.Count; ++i)
            {
                if (mPending[i].created < oneDayAgo)
                {
                    mPending.RemoveAt(i--);
                    removed = true;
                }
            }

            if (removed)
                SavePendingPayments();

            return mPending;
        }

        private static void SavePendingPayments()
        {
            if (mPending.Count == 0)
            {
                mStorage.Contents = "";
                return;
            }
            // Serialize returns null on failure, and the storage's background save then clears the
            // container.
            mStorage.Contents = Serialize(mPending);
        }

        private static void LoadPaymentCountryStorage()
        {
            mCountry = new CrossPlatformStorage("ZenbedorPaymentCountrySetting");
        }

        public static string GetPaymentCountry()
        {
            try
            {
                // The country storage is created on first get or set, and any exception makes this
                // return an empty string.
                if (mCountry == null)
                    LoadPaymentCountryStorage();

                return mCountry.Contents;
            }
            catch (Exception ex) { }

            return "";
        }

        public static void SetPaymentCountry(string country)
        {
            try
            {
                if (mCountry == null)
                    LoadPaymentCountryStorage();

                mCountry.Contents = country;
            }
            catch (Exception ex) { }
        }

        public static void AddPendingPayment(PendingPayment2 payment)
        {
            int i = PaymentInPendingList(payment);
            if (i != -1)
            {
                // The replacement keeps the earlier created time, so re-adding a payment does not
                // extend its one-day lifetime.
                payment.created = mPending[i].created;
                mPending[i] = payment;
            }
            else
            {
                payment.created = DateTimeOffset.Now;
                mPending.Add(payment);
            }
            SavePendingPayments();
        }

        public static void RemovePendingPayment(PendingPayment2 payment)
        {
            RemovePendingPayment(payment.public_id);
        }

        public static void RemovePendingPayment(string public_id)
        {
            int i = PaymentInPendingList(public_id);
            if (i != -1)
            {
                mPending.RemoveAt(i);
                SavePendingPayments();
            }
        }

        public static PendingPayment2 GetPendingPayment(string public_id)
        {
            foreach (PendingPayment2 p in mPending)
            {
                if (p.public_id == public_id)
                    return p;
            }
            return null;
        }

        public static void ClearPendingPayments()
        {
            // Clearing the storage sets its contents to empty, and its background save then clears
            // the container.
            mStorage.Clear();
            mPending.Clear();
        }

        public static void CleanUpPendingPayments()
        {
            bool removedSomething = false;
            for (int i = 0; i < mPending.Count; i++)
            {
                if (string.IsNullOrEmpty(mPending[i].public_id))
                {
                    mPending.RemoveAt(i--);
                    removedSomething = true;
                }
            }
            if (removedSomething)
                SavePendingPayments();
        }

        private static string Serialize(List<PendingPayment2> pending)
        {
            try
            {
                MemoryStream strm = new MemoryStream();
                var ser = new DataContractSerializer(typeof(List<PendingPayment2>));
                ser.WriteObject(strm, pending);
                byte[] utf8 = strm.ToArray();
                // The UTF-8 bytes are decoded to a string, and Deserialize re-encodes that string
                // as UTF-8 before reading.
                return Encoding.UTF8.GetString(utf8, 0, utf8.Length);
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        private static List<PendingPayment2> Deserialize(string xml)
        {
            try
            {
                var ser = new DataContractSerializer(typeof(List<PendingPayment2>));
                return ser.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(xml))) as List<PendingPayment2>;
            }
            catch (Exception ex)
            {
            }
            // An exception while reading yields an empty list.
            return new List<PendingPayment2>();
        }

        public static int PaymentInPendingList(PendingPayment2 payment)
        {
            return PaymentInPendingList(payment.public_id);
        }

        public static int PaymentInPendingList(string public_id)
        {
            for (int i = 0; i < mPending.Count; ++i)
            {
                if (mPending[i].public_id == public_id)
                    return i;
            }
            return -1;
        }
    }
}
