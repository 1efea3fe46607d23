/*
 * Builds the data for one overlay button from an OverlayButtonEnum value. The title is the enum
 * name, and the icon is the PNG of the same name under Assets/icons/OverlayButtons. App.IAP
 * decides the New or Locked state.
 */
using System;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml;
using Ralrevia.IAPTools;

namespace MovieMaker.Models
{   
    class OverlayButton
    {
        public BitmapImage Icon { get; set; }
        public string Title { get; set; }
        public Visibility Visible { get; set; }
        public bool IsLocked { get; set; }
        public bool IsNew { get; set; }
        public OverlayButtonEnum Key { get; set; }

        public OverlayButton(OverlayButtonEnum type)
        {
            Key = type;
            Title = type.ToString();
            Visible = Visibility.Visible;
            String sPath = "ms-appx:///Assets/icons/OverlayButtons/" + type.ToString() + ".png";
            Icon = new BitmapImage(new Uri(sPath));
            // For a paid type, first usage sets IsNew; otherwise an unbought product sets
            // IsLocked. Both flags stay false for free types.
            IAPHelper.ProductId product = App.IAP.IsIAP(type);
            if (product != IAPHelper.ProductId.Undefined)
            {
                if (App.IAP.IsFirstUsage(product))
                    IsNew = true;
                else
                    if (!App.IAP.IsBuyed(product))
                        IsLocked = true;
            }
        }
    }
}
