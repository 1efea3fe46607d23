/*
 * Holds one string in memory and persists it under the key "default" in a named local settings
 * container. The constructor reads the stored value and treats a missing or non-string entry as
 * empty. Each change of Contents, and each Clear of a non-empty value, cancels and waits for any
 * running save and then starts a background task. That task writes the value, or clears the
 * container when the value is null or empty.
 */
using Windows.Storage;

namespace RennoNo.lib
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

	internal class CrossPlatformStorage
	{
		private ApplicationDataContainer mStorage;
        private String mStorageName;
        private String mContents;
        private Task mSaveTask;
        private CancellationTokenSource mTaskCancel;

        public CrossPlatformStorage(String storageName)
		{
            mStorageName = storageName;
            mStorage = ApplicationData.Current.LocalSettings.CreateContainer(storageName, ApplicationDataCreateDisposition.Always);
            Load();
        }

        public String Contents 
        { 
            get { return mContents; }
            set
            {
                // Assigning the same value again starts no save.
                if (mContents != value)
                {
                    StopBackgroundSave();
                    mContents = value;
                    StartBackgroundSave();
                }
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

        private void Load()
        {
            Object temp1;
            if (mStorage.Values.TryGetValue("default", out temp1))
            {
                mContents = temp1 is String ? temp1 as String : "";
                return;
            }
            mContents = "";
        }

        private void Save() 
        {
            // Null or empty contents remove every entry in the container, not only "default", and
            // this branch runs even when cancellation has been requested.
            if (mContents == null || mContents.Length == 0) 
            {
                mStorage.Values.Clear();
            }
            else if (!mTaskCancel.Token.IsCancellationRequested)
            {
                if (mStorage.Values.ContainsKey("default")) 
                {
                    mStorage.Values["default"] = mContents;
                }
                else 
                {
                    mStorage.Values.Add("default", mContents);
                }
            }
        }

        public void Clear()
        {
            if (!String.IsNullOrEmpty(mContents))
            {
                // The empty value makes the next Save clear the container instead of storing an
                // empty string.
                mContents = String.Empty;
                StopBackgroundSave();
                StartBackgroundSave();
            }
        }
    }
}
