/*
 * Keeps payment sessions in a static in-memory list and mirrors the whole list to a storage file
 * as JSON. The list is loaded on first use and cached; every change goes through SetItems, which
 * replaces the cache and rewrites the file. Lookups match on mobile_payment_id and search from the
 * end, so the newest entry with an id wins. Load and save errors are swallowed, and a failed load
 * yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

using RennoNo.model;

namespace RennoNo.lib {

    internal static class WutlarStorage {
        private static CrossPlatformStorage mStorageFile;
        private static List<PaymentSession> mItems;

        private static void LoadStorageFile() {
            mStorageFile = new CrossPlatformStorage("PaymentSessions.xml");
        }

        public static void SetItems(List<PaymentSession> items) {
            try {
                // The cache is replaced before serializing, so a failed write still leaves memory
                // updated while the file keeps its old contents.
                mItems = items;
                var serializer = new DataContractJsonSerializer(typeof(List<PaymentSession>));
                var memStream = new MemoryStream();
                serializer.WriteObject(memStream, items);
                if (memStream.Length > 0) {
                    if (mStorageFile == null)
                        LoadStorageFile();
                    memStream.Position = 0;
                    mStorageFile.Contents = new StreamReader(memStream).ReadToEnd();
                }
            } catch (Exception) {

            }
        }

        public static List<PaymentSession> GetItems() {
            if (mItems != null)
                return mItems;
            try {
                if (mStorageFile == null)
                    LoadStorageFile();
                // An empty file is cached as an empty list.
                if (mStorageFile.Contents.Length == 0)
                    return mItems = new List<PaymentSession>();
                MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(mStorageFile.Contents));
                DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(List<PaymentSession>));
                object obj = deserializer.ReadObject(memStream);
                List<PaymentSession> list = obj as List<PaymentSession>;
                if (list != null)
                    return mItems = list;
            } catch (Exception) {
            }
            // After a failed or non-list parse, the cached list is empty, and the next SetItems
            // overwrites the stored contents with it.
            return mItems = new List<PaymentSession>();
        }

        public static void AddOrUpdateSession(PaymentSession item) {
            List<PaymentSession> items = mItems ?? GetItems();
            if (items.Count > 0) {
                int temp;
                // If a session with the same id exists, it is replaced in place so the id stays
                // unique; otherwise the session is appended.
                if ((temp = ItemInStorage(item.mobile_payment_id)) != -1) {
                    items[temp] = item;
                    SetItems(items);
                    return;
                }
            }
            items.Add(item);
            SetItems(items);
        }

        public static PaymentSession FindItemInStorage(PaymentSession item) {
            int index = ItemInStorage(item.mobile_payment_id);
            // mItems is filled by this point because ItemInStorage calls GetItems when the cache
            // is empty.
            return index != -1 ? mItems[index] : null;
        }

        public static PaymentSession FindItemByPaymentPublicID(string publicID) {
            // The public ID is compared against each session's mobile_payment_id.
            int index = ItemInStorage(publicID);
            return index != -1 ? mItems[index] : null;
        }

        /// <summary>
        /// Removes the stored entry that has the same id, which may be a different object from
        /// item.
        /// </summary>
        public static void RemoveItem(PaymentSession item) {
            List<PaymentSession> items = mItems ?? GetItems();
            int index = ItemInStorage(item.mobile_payment_id);
            if (index > -1) {
                items.RemoveAt(index);
                SetItems(items);
            }
        }

        public static void RemoveFirstItem() {
            List<PaymentSession> items = mItems ?? GetItems();
            if (items.Count > 0)
                RemoveItem(items[0]);
        }

        /// <summary>
        /// Returns the index of the last session with this id, or -1. For example, ids [a, b, a]
        /// searched for "a" give 2.
        /// </summary>
        public static int ItemInStorage(string mobile_payment_id) {
            List<PaymentSession> items = mItems ?? GetItems();
            // start looking from last to first
            for (int i = items.Count - 1; i >= 0; i--) {
                var psi = items[i];
                if (psi.mobile_payment_id == mobile_payment_id)
                    return i;
            }
            return -1;
        }
    }
}
