/*
 * Builds the view-model for one toolbar entry from a ToolBarItemEnum value. The enum name chooses
 * the icon path and yields the display title, and the in-app purchase helper marks the item as new
 * or locked. A _Category suffix flags the item as a category header. Title, Foreground and the Is…
 * flags raise PropertyChanged, so bound list items update when they change.
 */
using System.ComponentModel;
using Windows.ApplicationModel;
using Windows.UI;
using Ralrevia.IAPTools;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
namespace MovieMaker.Models
{
    public class ListBoxToolItem : INotifyPropertyChanged
    {
        public ListBoxToolItem(ToolBarItemEnum type)
        {
            // Any exception is swallowed, which leaves the remaining properties at their defaults.
            // Type is assigned first, so it is set even then.
            try
            {
                this.Type = type;
                string uriSource = string.Empty;
                // The suffix chooses the folder: _TR goes under Transitions, _FX under Effects,
                // and anything else directly under Toolbar. The file is named after the enum
                // value.
                if(type.ToString().EndsWith("_TR"))
                    uriSource = "ms-appx:///Assets/icons/Toolbar/Transitions/" + type.ToString() + ".png";
                else if(type.ToString().EndsWith("_FX"))
                    uriSource = "ms-appx:///Assets/icons/Toolbar/Effects/" + type.ToString() + ".png";
                else
                    uriSource = "ms-appx:///Assets/icons/Toolbar/" + type.ToString() + ".png";
                Icon = new BitmapImage(new System.Uri(uriSource));
                // Every occurrence of TR is removed, not only the suffix, and FX and underscores
                // become spaces. For example, X_TR becomes "X_", then "X " with a trailing space.
                string title = type.ToString().Replace("_Category","").Replace("TR","").Replace("FX"," ").Replace("_"," ");
                Title = title;

                var prodID = App.IAP.IsIAP(type);
                // Only purchasable items get a badge, and never more than one. On first use the
                // item shows IsNew even if unpaid; otherwise an unbought item is IsLocked.
                if(prodID != IAPHelper.ProductId.Undefined)
                {
                    if(App.IAP.IsFirstUsage(prodID))
                    {
                        this.IsNew = true;
                    }
                    else  if(!App.IAP.IsBuyed(prodID)) 
                    {
                        this.IsLocked = true;
                    }
                }
                if(type.ToString().EndsWith("_Category"))
                {
                    this.IsCategory = true;

                }
            }
            catch(System.Exception){}
        }
        /// <summary>
        /// Raises no change notification, unlike Title and the flags below.
        /// </summary>
        public ImageSource Icon { get; set; }

        private string _title;
        public string Title 
        {
            get 
            {
                return _title; 
            }
            set 
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }
        private SolidColorBrush _foreColor = new SolidColorBrush(Colors.White);
        public SolidColorBrush Foreground 
        {
            get 
            {
                return _foreColor; 
            }
            set 
            {
                _foreColor = value;
                RaisePropertyChanged("Foreground");
            }
        }
        private bool isCategory;
        public bool IsCategory 
        {
            get 
            {
                return isCategory; 
            }
            set 
            {
                isCategory = value;
                RaisePropertyChanged("IsCategory");
            }
        }

        private bool isLocked;
        public bool IsLocked 
        {
            get 
            {
                return isLocked; 
            }
            set 
            {
                isLocked = value;
                RaisePropertyChanged("IsLocked");
            }
        }
        private bool isNew;
        public bool IsNew 
        {
            get 
            {
                return isNew; 
            }
            set 
            {
                isNew = value;
                RaisePropertyChanged("IsNew");
            }
        }
        private bool isSelected;
        public bool IsSelected 
        {
            get 
            {
                return isSelected; 
            }
            set 
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// A plain flag with no notification, so bindings won't see changes to it.
        /// </summary>
        public bool Marked {get;set;}
        public ToolBarItemEnum Type {get;private set;}
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string name)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(name)); }
        }
    }
}
