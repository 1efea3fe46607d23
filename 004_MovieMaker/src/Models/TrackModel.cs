/*
 * Bindable model for one music track in a selectable list. Each property setter stores the value
 * and raises PropertyChanged with its name. FileName is computed from Source when it is read, not
 * stored. The constructor starts with selection off and disabled.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace MovieMaker.Models
{
    public class TrackModel : INotifyPropertyChanged
    {
        #region TrackModel


        public enum TrackCategory { Cinematics, Folk, Pop, Electronic, Funky, Rock, Cartoon, Pack1, Other };

        private string source;
        public string Source
        {
            get { return source; }
            set { source = value; RaisePropertyChanged("Source"); }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { title = value; RaisePropertyChanged("Title"); }
        }


        /// <summary>
        /// Duration and Size are held as ready-made text, so any formatting must be done before
        /// they are assigned.
        /// </summary>
        private string duration;
        public string Duration
        {
            get { return duration; }
            set { duration = value; RaisePropertyChanged("Duration"); }
        }

        private string size;
        public string Size
        {
            get { return size; }
            set { size = value; RaisePropertyChanged("Size"); }
        }

        private bool inLibrary;
        public bool InLibrary
        {
            get { return inLibrary; }
            set { inLibrary = value; RaisePropertyChanged("InLibrary"); }
        }

        private TrackCategory category;
        public TrackCategory Category
        {
            get { return category; }
            set { category = value; RaisePropertyChanged("Category"); }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged("IsSelected"); }
        }

        private bool selectionEnabled;
        public bool SelectionEnabled
        {
            get { return selectionEnabled; }
            set { selectionEnabled = value; RaisePropertyChanged("SelectionEnabled"); }
        }

        private bool isPlaying;
        public bool IsPlaying
        {
            get { return isPlaying; }
            set { isPlaying = value; RaisePropertyChanged("IsPlaying"); }
        }

        public string FileName
        {
            get
            {
                Uri uri = new Uri(Source);
                return System.IO.Path.GetFileName(uri.AbsoluteUri);
            }
        }

        #endregion


        public TrackModel()
        {
            // Both fields already default to false; setting them through the properties raises
            // change events, which reach only handlers attached before construction ends, of which
            // there can be none.
            IsSelected = false;
            SelectionEnabled = false;
        }

        #region Implemintation of INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            // Copying the delegate to a local guards against a handler being removed between the
            // null check and the call.
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(name));
        }
        #endregion

    }
}
