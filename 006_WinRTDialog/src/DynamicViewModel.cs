using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WinRT.Dialog
{
    /// <summary>
    /// Base of the view models a DynamicPage shows: the derived class declares the Entry
    /// properties, and every generated control binds to it and follows its change notifications.
    /// </summary>
    public abstract class DynamicViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
