// Stand-in for the Instagram upload client CoreClient (namespace Telerik.Core). The upload service is not to
// be had, so UV uploads nothing: it returns false with LastError saying so, and there is no upload to abort.
using System;
using System.Threading.Tasks;
using Ralrevia.Base;
using Windows.Storage;

namespace Telerik.Core
{
    public class CoreClient
    {
        // Raised with an upload's exception and its progress (message, 0-100); no upload runs here.
        public event EventHandler<ErrorEventArgs> Error;
        public event Action<string, double> Progress;

        public string LastError { get; private set; }

        public Task<bool> UV(string username, string password, StorageFile video, StorageFile image, string description)
        {
            LastError = "The Instagram upload service is not available.";
            return Task.FromResult(false);
        }

        public bool Abort()
        {
            return false;
        }
    }
}
