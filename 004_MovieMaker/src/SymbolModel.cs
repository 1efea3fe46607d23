using System.ComponentModel;

namespace MovieMaker
{
    /// <summary>
    /// One row of a slot machine wheel (FeelingLuckyPage). The wheel templates bind Symbol, so a
    /// symbol changed while the wheel is shown is redrawn.
    /// </summary>
    public class SymbolModel : INotifyPropertyChanged
    {
        #region Properties

        private Symbols symbol;
        public Symbols Symbol
        {
            get { return symbol; }
            set { symbol = value; RaisePropertyChanged("Symbol"); }
        }

        private bool isMoving;
        public bool IsMoving
        {
            get { return isMoving; }
            set { isMoving = value; RaisePropertyChanged("IsMoving"); }
        }

        private bool isWinner;
        public bool IsWinner
        {
            get { return isWinner; }
            set { isWinner = value; RaisePropertyChanged("IsWinner"); }
        }

        #endregion

        #region Implementation of INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
