/*
 * Presents an image held in memory as an IStorageFile so it can be passed to APIs that expect a
 * file. The constructor or a SetData overload fills the single data field, and an IBuffer is first
 * copied through toStream into an InMemoryRandomAccessStream. OpenAsync then hands back that same
 * stream. Apart from OpenAsync and Path, every IStorageFile member throws NotSupportedException,
 * including OpenReadAsync and OpenSequentialReadAsync, so OpenAsync is the only way to reach the
 * content.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.IO;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Storage.FileProperties;
using Windows.Foundation;
using Windows.ApplicationModel;
using Windows.Graphics.Imaging;
namespace MovieMaker
{
    internal class InMemoryStorageFile : IStorageFile
    {
        /// <summary>
        /// The one stream that every OpenAsync call returns. Each SetData call replaces it whole
        /// and it is never copied, so all openers share its position.
        /// </summary>
        private IRandomAccessStream data;

        public InMemoryStorageFile(IBuffer image)
        {

            // Blocks until the buffer has been written into a new stream. Running toStream through
            // Task.Run lets its awaits resume on the thread pool rather than on the caller's
            // context, and any failure surfaces here wrapped in an AggregateException.
            data = Task.Run(() => toStream(image)).Result;
        }

        public void SetData(IRandomAccessStream image)
        {
            data = image;
        }
        /// <summary>
        /// This compiles only because ImageStream converts implicitly to IRandomAccessStream.
        /// </summary>
        public void SetData(ImageStream image)
        {
            data = image;
        }
        /// <summary>
        /// Uses the same blocking conversion as the constructor, and the previous stream is dropped
        /// without being disposed.
        /// </summary>
        public void SetData(IBuffer image)
        {
            data = Task.Run(() => toStream(image)).Result;
        }

        /// <summary>
        /// accessMode is not consulted, so read and write requests both get the stored stream
        /// object itself, at whatever position its last user left it.
        /// </summary>
        public IAsyncOperation<IRandomAccessStream> OpenAsync(FileAccessMode accessMode)
        {
            var task = new Task<IRandomAccessStream>(() =>
            {
                return data;
            });
            // The task is created cold, so it has to be started before it is wrapped, or the
            // returned operation would never complete.
            task.Start();
            return task.AsAsyncOperation<IRandomAccessStream>();
        }
        /// <summary>
        /// Returns its argument unchanged, and Task.Delay(0) completes at once.
        /// </summary>
        public async Task<IRandomAccessStream> ConvertToRandomAccessStream(IRandomAccessStream imageStream)
        {
            await Task.Delay(0);
            return imageStream;

        }
        /// <summary>
        /// Copies the buffer into a fresh stream starting at offset 0. StoreAsync commits the
        /// writer's buffered bytes to the output stream before FlushAsync runs, so swapping the two
        /// would flush nothing.
        /// </summary>
        private async Task<IRandomAccessStream> toStream(IBuffer ibuffer)
        {
            var tempImageRandomAccess = new InMemoryRandomAccessStream();
            var imageStream = tempImageRandomAccess.GetOutputStreamAt(0);
            var outDataWriter = new DataWriter(imageStream);
            outDataWriter.WriteBuffer(ibuffer);
            await outDataWriter.StoreAsync();
            await imageStream.FlushAsync();

            return tempImageRandomAccess;
        }



        public string ContentType
        {
            get { throw new NotSupportedException(); }
        }

        public IAsyncAction CopyAndReplaceAsync(IStorageFile fileToReplace)
        {
            throw new NotSupportedException();
        }

        public IAsyncOperation<StorageFile> CopyAsync(IStorageFolder destinationFolder, string desiredNewName, NameCollisionOption option)
        {
            throw new NotSupportedException();
        }

        public IAsyncOperation<StorageFile> CopyAsync(IStorageFolder destinationFolder, string desiredNewName)
        {
            throw new NotSupportedException();
        }

        public IAsyncOperation<StorageFile> CopyAsync(IStorageFolder destinationFolder)
        {
            throw new NotSupportedException();
        }

        public string FileType
        {
            get { throw new NotSupportedException(); }
        }

        public IAsyncAction MoveAndReplaceAsync(IStorageFile fileToReplace)
        {
            throw new NotSupportedException();
        }

        public IAsyncAction MoveAsync(IStorageFolder destinationFolder, string desiredNewName, NameCollisionOption option)
        {
            throw new NotSupportedException();
        }

        public IAsyncAction MoveAsync(IStorageFolder destinationFolder, string desiredNewName)
        {
            throw new NotSupportedException();
        }

        public IAsyncAction MoveAsync(IStorageFolder destinationFolder)
        {
            throw new NotSupportedException();
        }

        public IAsyncOperation<StorageStreamTransaction> OpenTransactedWriteAsync()
        {
            throw new NotSupportedException();
        }

        public Windows.Storage.FileAttributes Attributes
        {
            get { throw new NotSupportedException(); }
        }

        public DateTimeOffset DateCreated
        {
            get { throw new NotSupportedException(); }
        }

        public IAsyncAction DeleteAsync(StorageDeleteOption option)
        {
            throw new NotSupportedException();
        }

        public IAsyncAction DeleteAsync()
        {
            throw new NotSupportedException();
        }

        public IAsyncOperation<BasicProperties> GetBasicPropertiesAsync()
        {
            throw new NotSupportedException();
        }

        public bool IsOfType(StorageItemTypes type)
        {
            throw new NotSupportedException();
        }

        public string Name
        {
            get { throw new NotSupportedException(); }
        }

        public string Path
        {
            get { return ""; }
        }

        public IAsyncAction RenameAsync(string desiredName, NameCollisionOption option)
        {
            throw new NotSupportedException();
        }

        public IAsyncAction RenameAsync(string desiredName)
        {
            throw new NotSupportedException();
        }

        public IAsyncOperation<IRandomAccessStreamWithContentType> OpenReadAsync()
        {
            throw new NotSupportedException();
        }

        public IAsyncOperation<IInputStream> OpenSequentialReadAsync()
        {
            throw new NotSupportedException();
        }
    }
}
