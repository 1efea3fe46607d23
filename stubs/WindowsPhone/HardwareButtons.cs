// Stand-in for the Windows Phone API Windows.Phone.UI.Input.HardwareButtons: the phone's back key is
// Windows' system back request, so the event forwards to SystemNavigationManager.BackRequested.
using System;
using System.Collections.Generic;
using Windows.UI.Core;

namespace Windows.Phone.UI.Input
{
    public sealed class BackPressedEventArgs
    {
        public bool Handled { get; set; }
    }

    public static class HardwareButtons
    {
        private static readonly Dictionary<EventHandler<BackPressedEventArgs>, EventHandler<BackRequestedEventArgs>> forwarded =
            new Dictionary<EventHandler<BackPressedEventArgs>, EventHandler<BackRequestedEventArgs>>();

        public static event EventHandler<BackPressedEventArgs> BackPressed
        {
            add
            {
                EventHandler<BackRequestedEventArgs> forward = (sender, e) =>
                {
                    var args = new BackPressedEventArgs { Handled = e.Handled };
                    value(sender, args);
                    e.Handled = args.Handled;
                };
                forwarded[value] = forward;
                SystemNavigationManager.GetForCurrentView().BackRequested += forward;
            }
            remove
            {
                EventHandler<BackRequestedEventArgs> forward;
                if (forwarded.TryGetValue(value, out forward))
                {
                    forwarded.Remove(value);
                    SystemNavigationManager.GetForCurrentView().BackRequested -= forward;
                }
            }
        }
    }
}
