/*
 * Holds the display and purchase data for one piece of extra content as a bindable model. Each
 * settable property stores its field and then raises PropertyChanged with its own name, so bound
 * views refresh. Owned is not stored: it asks App.IAP on every read whether the current ProductId
 * has been bought. The two constructors fill the same fields, except that the second leaves
 * ProductId at the enum's default value.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Ralrevia.IAPTools;

namespace MovieMaker.Models
{   
    public class ExtraContentModel : INotifyPropertyChanged
    {
        #region Properties

        private string image;
        public string Image
        {
            get { return image; }
            set { image = value; RaisePropertyChanged("Image"); }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { title = value; RaisePropertyChanged("Title"); }
        }

        private string link;
        public string Link
        {
            get { return link; }
            set { link = value; RaisePropertyChanged("Link"); }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set { description = value; RaisePropertyChanged("Description"); }
        }

        private string trialLimitations;
        public string TrialLimitations
        {
            get { return trialLimitations; }
            set { trialLimitations = value; RaisePropertyChanged("TrialLimitations"); }
        }

        private List<PaymentModel> payments;
        public List<PaymentModel> Payments
        {
            get { return payments; }
            set { payments = value; RaisePropertyChanged("Payments"); }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; RaisePropertyChanged("IsSelected"); }
        }


        /// <summary>
        /// Has no backing field or setter, so it raises no change event of its own and reflects
        /// App.IAP only when it is read again.
        /// </summary>
        public bool Owned
        {
            get { return App.IAP.IsBuyed(ProductId); }
        }

        private IAPHelper.ProductId productId;
        public IAPHelper.ProductId ProductId
        {
            get { return productId; }
            set { productId = value; RaisePropertyChanged("ProductId"); }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Optional text arguments default to empty strings rather than null, so bound text never
        /// starts as null unless a caller passes null.
        /// </summary>
        public ExtraContentModel(IAPHelper.ProductId productId, string title, string image, string link = "",
            string description = "", string trialLimitations = "",
            List<PaymentModel> payments = null)
        {
            ProductId = productId;
            Title = title;
            Image = image;
            Link = link;
            Description = description;
            TrialLimitations = trialLimitations;

            // A null argument is replaced by an empty list, so callers can enumerate Payments
            // right after construction without a null check.
            Payments = payments != null ? payments : new List<PaymentModel>();

            // The field is already false by default; assigning through the property still raises a
            // change event for IsSelected.
            IsSelected = false;
        }

        /// <summary>
        /// Used for content that has no in-app product; ProductId keeps its default enum value.
        /// </summary>
        public ExtraContentModel(string title, string image, string link = "",
            string description = "", string trialLimitations = "",
            List<PaymentModel> payments = null)
        {
            Title = title;
            Image = image;
            Link = link;
            Description = description;
            TrialLimitations = trialLimitations;

            Payments = payments != null ? payments : new List<PaymentModel>();

            IsSelected = false;
        }
        #endregion

        #region Implemintation of INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot turn the invocation into a NullReferenceException.
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(name));
        }
        #endregion

    }
}
