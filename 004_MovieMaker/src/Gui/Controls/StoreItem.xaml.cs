using MovieMaker.Models;
using Windows.UI.Xaml.Controls;

namespace MovieMaker.Gui.Controls
{
    /// <summary>
    /// Shows a store product: its image, title and description. Until Product is set it shows
    /// the DataContext it inherits (the product of a list item).
    /// </summary>
    public sealed partial class StoreItem : UserControl
    {
        private ExtraContentModel product;
        public ExtraContentModel Product
        {
            get { return product; }
            set
            {
                product = value;
                LayoutRoot.DataContext = value;
            }
        }

        public StoreItem()
        {
            this.InitializeComponent();
        }
    }
}
