// Stand-in for the Windows Phone API Windows.UI.ViewManagement.StatusBar: the phone's status bar and its
// progress indicator are phone chrome that desktop Windows does not have, so they only keep their values.
using System.Threading.Tasks;

namespace Windows.UI.ViewManagement
{
    public sealed class StatusBar
    {
        private static readonly StatusBar current = new StatusBar();

        public StatusBarProgressIndicator ProgressIndicator { get; } = new StatusBarProgressIndicator();

        public static StatusBar GetForCurrentView()
        {
            return current;
        }

        public Task ShowAsync()
        {
            return Task.CompletedTask;
        }

        public Task HideAsync()
        {
            return Task.CompletedTask;
        }
    }

    public sealed class StatusBarProgressIndicator
    {
        public string Text { get; set; }
        public double? ProgressValue { get; set; }

        public Task ShowAsync()
        {
            return Task.CompletedTask;
        }

        public Task HideAsync()
        {
            return Task.CompletedTask;
        }
    }
}
