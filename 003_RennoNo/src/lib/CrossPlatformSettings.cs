/*
 * Keeps a string-to-string settings map in memory and mirrors it into a named local application
 * settings container. The constructor loads the container's entries into the map. Each Set, Remove
 * or non-empty Clear first cancels and waits for any running save, then changes the map, then
 * starts a background task that rewrites the whole container from the map. Get and the indexer
 * read only the in-memory map, so reads never touch storage.
 */
using System;
using System.Collections.Generic;
using Windows.Storage;
using System.Threading;
using System.Threading.Tasks;

namespace RennoNo.lib
{
    class CrossPlatformSettings
    {
        public IReadOnlyDictionary<string, string> Values { get { return mSettings; } }
        private Dictionary<string, string> mSettings = new Dictionary<string,string>();
        private ApplicationDataContainer mStorage;
        private String mStorageName;
        private Task mSaveTask;
        
        private CancellationTokenSource mTaskCancel;

        public CrossPlatformSettings(string storageName)
        {
            mStorageName = storageName;
            mStorage = ApplicationData.Current.LocalSettings.CreateContainer(storageName, ApplicationDataCreateDisposition.Always);

            Load();
        }

        private void Load()
        {
            if (mStorage.Values.Count == 0)
                return;

            // A stored value that is not a string is added as null because of the as cast.
            foreach (var item in mStorage.Values)
                mSettings.Add(item.Key, item.Value as String);
        }

        private void Save()
        {
            // An empty map clears the container at once, and this path does not check for
            // cancellation.
            if (mSettings.Count == 0) 
            {
                mStorage.Values.Clear();
                return;
            }

            var ct = mTaskCancel.Token;
            if (ct.IsCancellationRequested)
                return;

            try
            {
                // The container is cleared and then refilled one entry at a time. A cancel partway
                // through leaves only the entries written so far, and the save started right after
                // the cancel rewrites the container in full.
                mStorage.Values.Clear();
                foreach (var item in mSettings)
                {
                    if (ct.IsCancellationRequested)
                        break;
                    mStorage.Values.Add(item.Key, item.Value);
                }
            }
            catch (InvalidOperationException ex)
            {
            }
        }

        private void StopBackgroundSave()
        {
            if (mSaveTask != null && !mSaveTask.IsCompleted)
            {
                mTaskCancel.Cancel();
                try
                {
                    mSaveTask.Wait();
                }
                catch (AggregateException)
                {
                }
            }
        }

        private void StartBackgroundSave()
        {
            mTaskCancel = new CancellationTokenSource();
            mSaveTask = Task.Run(() => Save(), mTaskCancel.Token);
        }

        public void Set(string key, string value)
        {
            // Waiting for the running save before changing mSettings keeps that task from
            // enumerating the dictionary while it is being modified.
            StopBackgroundSave();

            if (mSettings.ContainsKey(key))
                mSettings[key] = value;
            else
                mSettings.Add(key, value);

            StartBackgroundSave();
        }

        public string Get(string key)
        {
            if (mSettings == null)
                return null;

            string devid;
            // TryGetValue leaves the out value null when the key is missing, so an unknown key
            // returns null.
            mSettings.TryGetValue(key, out devid);
            return devid;
        }

        public void Remove(string key)
        {
            if (mSettings == null)
                return;

            StopBackgroundSave();
            mSettings.Remove(key);
            StartBackgroundSave();
        }

        public string this[string key]
        {
            get { return Get(key); }
            set { Set(key, value); }
        }

        public void Clear()
        {
            if (mSettings == null)
                return;

            if (mSettings.Count != 0)
            {
                StopBackgroundSave();
                mSettings.Clear();
                StartBackgroundSave();
            }
        }

    }
}
