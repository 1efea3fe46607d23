using System;
using MovieMaker.Common;
using MovieMaker.Models;
using System.Threading.Tasks;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using System.Collections.ObjectModel;




namespace MovieMaker

{
    public sealed partial class StorePage
    {

        public ObservableCollection<ExtraContentModel> Products
        {
            get
            {
                // Runs on every read of Products, so each binding refresh reloads the product ids
                // before the list is returned.
                App.IAP.RefreshProductIds();
                return App.IAP.Products;
            }
        }

        private ObservableDictionary defaultViewModel = new ObservableDictionary();
        private StatusBar statusBar = StatusBar.GetForCurrentView();

        public StorePage()
        {
            try
            {
                this.InitializeComponent();

                // Read once and reused by the title checks below.
                var timeUnlocked = App.IAP.IsBuyed(global::Ralrevia.IAPTools.IAPHelper.ProductId.TimeUnlock);

                var title = "MOVIE MAKER 8.1";
                // Order matters: the first matching branch wins. Early adopter hides every other
                // state, and when TimeUnlock is not bought the title says PAID without asking
                // IsUnlocked.
                if (App.IAP.IsEarlyPaidAdopter())
                {
                    title += " - EARLYADOPTER";
                }
                else if (!timeUnlocked)
                {
                    title += " - PAID";
                }
                else if (App.IAP.IsUnlocked(false))
                {
                    title += " - UNLOCKED";
                }
                else if (timeUnlocked)
                {
                    title += " - TRIAL";
                }

                Title.Text = title;
            }
            catch (Exception exc) { App.DisplayMessage(exc, ".ctor"); }
        }

        /// <summary>
        /// Detecta por hardware o caso o botao VOLTAR do Windows Phone seja apertado.
        /// </summary>
        /// <param name="sender">Elemento que disparou o evento.</param>
        /// <param name="e">Parametros associados com o evento.</param>
        private void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            try
            {
                // Marks the back press as handled so the system does not also act on it; the page
                // then goes back in its own frame.
                e.Handled = true;
                this.Frame.GoBack();
            }
            catch (Exception exc) { App.DisplayMessage(exc, "HardwareButtons_BackPressed"); }
        }

        /// <summary>
        /// Inicia a mascara de progresso e lock a tela.
        /// </summary>
        /// <param name="disable">Ativa ou desativa os elementos.</param>
        /// <param name="message">Mensagem a ser exibida.</param>
        /// <returns>Task</returns>
        async private Task DisablePage(bool disable = true, string message = "")
        {
            try
            {
                if (disable)
                {
                    // Dims the page and blocks touch input until DisablePage(false) restores it.
                    this.Opacity = 0.3;
                    this.IsHitTestVisible = false;
                    statusBar.ProgressIndicator.Text = message;
                    // Progress value 0 with the indicator text shown as the progress message.
                    statusBar.ProgressIndicator.ProgressValue = 0;
                    await statusBar.ProgressIndicator.ShowAsync();
                    await statusBar.ShowAsync();
                }
                else
                {
                    this.Opacity = 1;
                    this.IsHitTestVisible = true;

                    await App.HideStatusBar();
                }
            }
            catch (Exception exc) { App.DisplayMessage(exc, "ShowProgressAndDisableAll"); }
        }

        /// <summary>
        /// Modelo de exibição padrão desta página.
        /// </summary>
        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        /// <summary>
        /// Registra o botão voltar e, com conexão à internet, verifica os pagamentos pendentes
        /// e define o contexto de dados da página.
        /// </summary>
        /// <param name="e">Dados do evento que descrevem como esta página foi acessada.</param>
        async protected override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            try
            {
                // Subscribed on every arrival and removed in OnNavigatedFrom, so the handler is
                // never attached twice.
                HardwareButtons.BackPressed += HardwareButtons_BackPressed;

                if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
                {
                    // Offline, DataContext is never set, so the Products binding is not read and
                    // the list stays empty.
                    await App.DisplayMessage("Please verify your internet connection and retry.", "", "ok");
                }
                else
                {
                    // Pending Fortumo payments are checked before binding, so the product list
                    // reflects them once it loads.
                    await App.IAP.VerifyPendingFortumoPayments();

                    // Binding the page itself makes {Binding Products} read the Products property
                    // above.
                    this.DataContext = this;
                }
            }
            catch (Exception exc) { App.DisplayMessage(exc, "OnNavigatedTo"); }
        }

        /// <summary>
        /// Abre as informações do produto tocado, com as suas formas de pagamento.
        /// </summary>
        private void ListViewProducts_ItemClick(object sender, Windows.UI.Xaml.Controls.ItemClickEventArgs e)
        {
            try
            {
                App.IAP.ShowProductInfo((ExtraContentModel)e.ClickedItem);
            }
            catch (Exception exc) { App.DisplayMessage(exc, "ListViewProducts_ItemClick"); }
        }

        /// <summary>
        /// Remove o evento de click do botão voltar
        /// </summary>
        protected override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            try
            {
                HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
            }
            catch (Exception)
            { /* catch de OnNavigatedFrom */
            }
        }

    }
}
