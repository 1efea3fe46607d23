/*
 * Runs a three-reel slot machine where each lever pull costs one coin and may unlock the in-app
 * product passed as the navigation parameter. OnNavigatedTo reads that product, the roaming coin
 * balance and the stored loss streak, then Init hooks the storyboard and Loaded handlers. Loaded
 * fills each reel with 40 random symbols and positions the reel transforms. Dragging the lever
 * more than 50 units and releasing it calls StartSlotLoop, which has SetWinningCombination decide
 * the outcome by writing the middle row (index 1) of every reel before the storyboards run. When
 * the third reel finishes, a matching middle row is highlighted and the controls are re-enabled,
 * while delayed callbacks claim the prize or add a free coin.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Ralrevia.IAPTools;
using Windows.Phone.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Navigation;

namespace MovieMaker.Pages
{
    public sealed partial class FeelingLuckyPage : Page
    {
        //######################
        // Local properties for this session
        Random r = new Random();
        /// <summary>
        /// PlaySound loads each member's name, lowercased, as the mp3 file name, so a member needs
        /// a matching file; FreeSpin loads freespin.mp3.
        /// </summary>
        enum SlotSound
        {
            Coin,
            Pull,
            Loop,
            Win,
            Loose,
            Stop,
            FreeSpin
        }
        /// <summary>
        /// Items bound to Wheel1..3; index 1 is the middle row that decides the outcome, and index
        /// Count-2 holds the symbol that was shown before the pull.
        /// </summary>
        ObservableCollection<SymbolModel> wheel1Symbols = new ObservableCollection<SymbolModel>();
        ObservableCollection<SymbolModel> wheel2Symbols = new ObservableCollection<SymbolModel>();
        ObservableCollection<SymbolModel> wheel3Symbols = new ObservableCollection<SymbolModel>();
        /// <summary>
        /// Set once the coin sound has played during the current lever drag, and reset when a new
        /// drag starts.
        /// </summary>
        bool coinsPlayed;
        /// <summary>
        /// When true, PlaySound returns without creating a player; the two sound buttons toggle it.
        /// </summary>
        bool musicStopped;
        /// <summary>
        /// Consecutive losses, stored under slot_consLost; at 9 or more the next spin is forced to
        /// win. Free spins neither raise nor reset it.
        /// </summary>
        int totLost;
        /// <summary>
        /// Product that can be won, taken from the navigation parameter; it stays Undefined when
        /// the page opens without one.
        /// </summary>
        IAPHelper.ProductId CurrentProduct = IAPHelper.ProductId.Undefined;
        /// <summary>
        /// Decremented per spin and incremented per free spin, with each change written back and
        /// shown in TextBlockCredit.
        /// </summary>
        int CurrentCoins; // Sync with roaming 'slot_coins'
        //######################
        // Constructor
        public FeelingLuckyPage()
        {
            this.InitializeComponent();
        }
        //######################
        // Init: runs on every navigation to the page
        private void Init()
        {
            // Removed before adding, so a page kept in the frame's cache is not hooked twice.
            Loaded -= FeelingLuckyPage_Loaded;
            Loaded += FeelingLuckyPage_Loaded;
            SB_Wheel1.Completed -= SB_Wheel1_Completed;
            SB_Wheel1.Completed += SB_Wheel1_Completed;
            SB_Wheel2.Completed -= SB_Wheel2_Completed;
            SB_Wheel2.Completed += SB_Wheel2_Completed;
            SB_Wheel3.Completed -= SB_Wheel3_Completed;
            SB_Wheel3.Completed += SB_Wheel3_Completed;
            SB_LeverReturn.Completed -= SB_LeverReturn_Completed;
            SB_LeverReturn.Completed += SB_LeverReturn_Completed;

            // The lever track pulses until the first pull (StartSlotLoop stops it).
            SB_Waiting.Begin();
        }
        //######################
        // Loaded
        private async void FeelingLuckyPage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Refills the reels that OnNavigatedFrom emptied before the normal visual state is
                // shown.
                await InitSlotSymbols();
                VisualStateManager.GoToState(this, "NormalState", false);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "FeelingLuckyPage_Loaded");
            }
        }
        //######################
        // Generate random symbols
        private void GenerateRandomSymbols(ObservableCollection<SymbolModel> list, int number=0)
        {
            try
            {
                // With number 0 the existing items are rerandomized in place: item 0's old symbol
                // is copied to index Count-2 and every other slot gets a random symbol. For 40
                // items, index 38 receives what index 0 held.
                if (number == 0)
                {
                    int i = 0;
                    Symbols last = Symbols.Normal2;
                    foreach (SymbolModel item in list.ToList())
                    {
                        if (i == 0)
                        {
                            last = item.Symbol;
                        }
                        if (i == list.Count() - 2) // Save winner
                        {
                            list[i].Symbol = last;
                        }
                        else
                        {
                            list[i].Symbol = GetRandomSymbol();
                        }
                        i++;
                    }
                }
                else
                {
                    // Otherwise the list is replaced by number new items, none moving or marked as
                    // winner.
                    list.Clear(); // start fresh
                    for (int i = 0; i < number; i++)
                    {
                        list.Add(new SymbolModel { IsMoving = false, IsWinner = false, Symbol = GetRandomSymbol() });
                    }
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "GenerateRandomSymbols");
            }
        }
        //######################
        // Return random ENUM plugin symbol
        private Symbols GetRandomSymbol(bool excludeSpecial = false)
        {
            try
            {
                // Picks uniformly over all Symbols values; with excludeSpecial, a WinSpecial draw
                // is rerolled until another value comes up.
                Array values = Enum.GetValues(typeof(Symbols));
                Symbols s = (Symbols)values.GetValue(r.Next(values.Length));
                if (excludeSpecial && s == Symbols.WinSpecial)
                {
                    return GetRandomSymbol(excludeSpecial);
                }
                return s;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "GetRandomSymbol");
                // Normal2 is returned as the fallback symbol if the lookup throws.
                return Symbols.Normal2;
            }
        }
        //######################
        // Decide combination
        private async void SetWinningCombination()
        {
            try
            {
                // Ownership is checked again on every spin; an owned product ends the game and
                // returns to the previous page.
                if (App.IAP.IsBuyed(CurrentProduct))
                {
                    await App.DisplayMessage("You already own this plugin.", "", "ok");
                    Frame.GoBack();
                    return;
                }

                // Thresholds are inclusive against luck in 0..99: winChance 5 wins on 0..5 (6 in
                // 100), and 10 wins on 0..10 (11 in 100). The value 10 applies to the default
                // product or when PaidSomething is true.
                int winChance = 5;
                if (CurrentProduct == default(IAPHelper.ProductId))
                {
                    winChance = 10;
                }
                else if (App.IAP.PaidSomething())
                {
                    winChance *= 2;
                }
                // A free spin covers luck values above winChance up to 20. That is 6..20 (15 in
                // 100) with winChance 5, or 11..20 with winChance 10.
                int freeSpinChance = 20;
                int luck = r.Next(0, 100);
                // After 9 recorded losses in a row, luck is forced to 1, which is under either win
                // threshold, so the tenth spin wins.
                if (totLost >= 9)
                {
                    luck = 1; // Guaranteed win after too many losses
                }

                if (luck <= winChance)
                {
                    totLost = 0;
                    Utils.SaveSettings("slot_consLost", totLost.ToString());
                    // All three middle rows get WinSpecial, which SB_Wheel3_Completed treats as
                    // the prize combination.
                    wheel1Symbols[1].Symbol = Symbols.WinSpecial;
                    wheel2Symbols[1].Symbol = Symbols.WinSpecial;
                    wheel3Symbols[1].Symbol = Symbols.WinSpecial;
                    // The product is marked PaidNotUnlocked in settings at once. ClaimPrize runs
                    // 6000 ms later on its own timer, not on storyboard completion.
                    Utils.SaveSettings(CurrentProduct.ToString(), "PaidNotUnlocked");
                    Utils.RunDelayedMs(6000, ClaimPrize, false);
                }
                else if (luck <= freeSpinChance)
                {
                    // A non-special symbol is drawn once and copied to all three middle rows, so
                    // the match plays FreeSpin rather than Win. AddFreeCoin refunds one coin after
                    // 5000 ms.
                    wheel1Symbols[1].Symbol = GetRandomSymbol(true);
                    wheel2Symbols[1].Symbol = wheel1Symbols[1].Symbol;
                    wheel3Symbols[1].Symbol = wheel1Symbols[1].Symbol;
                    Utils.RunDelayedMs(5000, AddFreeCoin, false);
                }
                else
                {
                    totLost++;
                    Utils.SaveSettings("slot_consLost", totLost.ToString());
                    // On a loss, reels 1 and 2 may draw anything, but reel 3 excludes WinSpecial,
                    // so three WinSpecial symbols cannot appear.
                    wheel1Symbols[1].Symbol = GetRandomSymbol(false);
                    wheel2Symbols[1].Symbol = GetRandomSymbol(false);
                    wheel3Symbols[1].Symbol = GetRandomSymbol(true);
                }

                // Top and bottom rows are random for every outcome and take no part in the result.
                wheel1Symbols[0].Symbol = GetRandomSymbol(false);
                wheel2Symbols[0].Symbol = GetRandomSymbol(false);
                wheel3Symbols[0].Symbol = GetRandomSymbol(false);
                wheel1Symbols[2].Symbol = GetRandomSymbol(false);
                wheel2Symbols[2].Symbol = GetRandomSymbol(false);
                wheel3Symbols[2].Symbol = GetRandomSymbol(false);

                // The coin is spent here for every outcome, after the result has been decided.
                CurrentCoins--;
                Utils.SaveRoamingSettings("slot_coins", CurrentCoins.ToString());
                TextBlockCredit.Text = CurrentCoins.ToString();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "SetWinningCombination");
            }
        }
        //######################
        // Init slot symbols
        private async Task InitSlotSymbols()
        {
            try
            {
                // Build visual item for each element of the two tripels
                await Task.Delay(1); // important

                // Each reel gets 40 fresh symbols, and the offsets below are computed from this
                // count.
                GenerateRandomSymbols(wheel1Symbols, 40);
                GenerateRandomSymbols(wheel2Symbols, 40);
                GenerateRandomSymbols(wheel3Symbols, 40);

                // Set infinite data binding for the wheels
                Wheel1.ItemsSource = wheel1Symbols;
                Wheel2.ItemsSource = wheel2Symbols;
                Wheel3.ItemsSource = wheel3Symbols;

                // Each row takes 105 plus 15 units, so with 40 items the offset is 38 * 120 - 40 =
                // 4520, the position of index Count-2. All three reels use wheel1Symbols' count,
                // which is equal because each reel has 40 items.
                Wheel1Transform.TranslateY = (wheel1Symbols.Count() - (double)2) * (105 + 15) - 40; // Make sure that the last element of the wheel is visible when the slot stops.
                Wheel2Transform.TranslateY = (wheel1Symbols.Count() - (double)2) * (105 + 15) - 40; // Make sure that the last element of the wheel is visible when the slot stops.
                Wheel3Transform.TranslateY = (wheel1Symbols.Count() - (double)2) * (105 + 15) - 40; // Make sure that the last element of the wheel is visible when the slot stops.

                // 80 is the same formula applied to index 1 (1 * 120 - 40), the middle row that
                // SetWinningCombination writes. The end keyframe is the index Count-2 position,
                // where StartSlotLoop puts the previous middle symbols.
                SB_Wheel1_StartKeyFrame.Value = 80; // Slow down when item gets in visible area
                SB_Wheel1_EndKeyFrame.Value = (wheel1Symbols.Count() - (double)2) * (105 + 15) - 40; // Make sure that the last element of the wheel is visible when the slot stops.
                SB_Wheel2_StartKeyFrame.Value = 80; // Slow down when item gets in visible area
                SB_Wheel2_EndKeyFrame.Value = (wheel2Symbols.Count() - (double)2) * (105 + 15) - 40; // Make sure that the last element of the wheel is visible when the slot stops.
                SB_Wheel3_StartKeyFrame.Value = 80; // Slow down when item gets in visible area
                SB_Wheel3_EndKeyFrame.Value = (wheel3Symbols.Count() - (double)2) * (105 + 15) - 40; // Make sure that the last element of the wheel is visible when the slot stops.
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "InitSlotSymbols");
            }
        }
        //######################
        // Start spinning
        private async void StartSlotLoop()
        {
            try
            {
                // A balance of exactly zero blocks the spin. With a debugger attached, the balance
                // is refilled to 10 and saved.
                if(CurrentCoins == 0)
                {
                    await App.DisplayMessage("No coins :(\r\n\r\nTap on 'get more coins' to find out how to obtain coins fo free.");

                    if (Debugger.IsAttached)
                    {
                        CurrentCoins = 10;
                        Utils.SaveRoamingSettings("slot_coins", CurrentCoins.ToString());
                        TextBlockCredit.Text = CurrentCoins.ToString();
                    }
                    return;
                }

                // The lever and the buy-coins button stay disabled until SB_Wheel3_Completed
                // enables them again.
                ToggleInteractiveElements(false);
                SB_Waiting.Stop();
                PlaySound(SlotSound.Pull);

                // The middle symbols are captured before SetWinningCombination overwrites index 1,
                // then written to index Count-2 so that row keeps what was on screen.
                // SetWinningCombination is async void; unless the product is owned it reaches no
                // await, so the outcome and coin count are set before the storyboards begin.
                Symbols s1 = wheel1Symbols[1].Symbol;
                Symbols s2 = wheel2Symbols[1].Symbol;
                Symbols s3 = wheel3Symbols[1].Symbol;

                //--------------------------
                // Decide here if slot is winner or not

                // Update items for animation
                SetWinningCombination();

                // Move symbols here for animation
                wheel1Symbols[wheel1Symbols.Count() - 2].Symbol = s1;
                wheel2Symbols[wheel2Symbols.Count() - 2].Symbol = s2;
                wheel3Symbols[wheel3Symbols.Count() - 2].Symbol = s3;

                //--------------------------
                // Run animation
                SB_Wheel1.Begin();
                SB_Wheel2.Begin();
                SB_Wheel3.Begin();

                // Start shining border animation only after spinning have started
                SB_SlotShine.BeginTime = TimeSpan.FromMilliseconds(750);
                // The shine starts 750 ms after Begin, and the first reel's completion stops it.
                SB_SlotShine.Begin();

                // elements that are not part of the winning combination
                wheel1Symbols[1].IsWinner = false;
                wheel2Symbols[1].IsWinner = false;
                wheel3Symbols[1].IsWinner = false;

                // Loop sound while spinning
                PlaySound(SlotSound.Loop);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "StartSlotLoop");
            }
        }
        //######################
        // Play sound
        void PlaySound(SlotSound sound, bool loop = false)
        {
            try
            {
                if (musicStopped)
                {
                    return;
                }
                // Each call creates its own MediaElement so sounds can overlap. The element is
                // added to LayoutRoot and removed again when playback ends.
                MediaElement mediaElement = new MediaElement();
                mediaElement.Source = new Uri("ms-appx:///Assets/Slot/Sounds/" + sound.ToString().ToLower() + ".mp3");
                mediaElement.AutoPlay = true;
                mediaElement.IsLooping = loop;
                mediaElement.MediaEnded += (object sender, RoutedEventArgs args) =>
                {
                    try
                    {
                        LayoutRoot.Children.Remove(mediaElement);
                        mediaElement = null;
                    }
                    catch (Exception) { }
                };

                // Must be added, else it does not run
                LayoutRoot.Children.Add(mediaElement);
                // Play is also called once the media has opened, in addition to AutoPlay.
                mediaElement.MediaOpened += (object sender, RoutedEventArgs args) =>
                {
                    try
                    {
                        mediaElement.Play();
                    }
                    catch (Exception) { }
                };
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "PlaySound");
            }
        }
        //######################
        // Access elements while spinning is done
        void ToggleInteractiveElements(bool enable)
        {
            try
            {
                // Disabling dims the lever track to 0.3 opacity and turns off hit testing on the
                // lever, so no new drag can start during a spin.
                if (enable)
                {
                    // Enable again
                    ButtonBuyCoins.IsEnabled = true;
                    LeverContainer.IsHitTestVisible = true;
                    LeverTrack.Opacity = 1;
                }
                else
                {
                    // Disable while spinning
                    ButtonBuyCoins.IsEnabled = false;
                    LeverContainer.IsHitTestVisible = false;
                    LeverTrack.Opacity = 0.3;
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ToggleInteractiveElements");
            }
        }
        //######################
        // Wheel animations completed
        private void SB_Wheel1_Completed(object sender, object e)
        {
            try
            {
                // Each reel plays the stop sound as it finishes; the first reel also stops the
                // border shine.
                PlaySound(SlotSound.Stop);
                SB_SlotShine.Stop();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "SB_Wheel1_Completed");
            }
        }

        private void SB_Wheel2_Completed(object sender, object e)
        {
            try
            {
                PlaySound(SlotSound.Stop);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "SB_Wheel2_Completed");
            }
        }

        private void SB_Wheel3_Completed(object sender, object e)
        {
            try
            {
                // The third reel's completion compares the middle rows. A full match is
                // highlighted, with Win for WinSpecial and FreeSpin for any other triple, and then
                // the controls come back. The prize and the coin come only from the delayed
                // callbacks in SetWinningCombination.
                if (wheel1Symbols[1].Symbol == wheel2Symbols[1].Symbol && wheel1Symbols[1].Symbol == wheel3Symbols[1].Symbol)
                {
                    wheel1Symbols[1].IsWinner = true;
                    wheel2Symbols[1].IsWinner = true;
                    wheel3Symbols[1].IsWinner = true;
                    if (wheel1Symbols[1].Symbol == Symbols.WinSpecial)
                    {
                        PlaySound(SlotSound.Win);
                    }
                    else
                    {
                        PlaySound(SlotSound.FreeSpin);
                    }
                }
                PlaySound(SlotSound.Stop);
                ToggleInteractiveElements(true);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "SB_Wheel3_Completed");
            }
        }
        //######################
        // Lever handling
        private void SB_LeverReturn_Completed(object sender, object e)
        {
            try
            {
                ((CompositeTransform)LeverHandle.RenderTransform).TranslateY = 0;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "SB_LeverReturn_Completed");
            }
        }

        private void LeverHandle_ManipulationStarted(object sender, ManipulationStartedRoutedEventArgs e)
        {
            try
            {
                // A new drag cancels the return animation and puts the handle back at the top
                // before movement is tracked.
                SB_LeverReturn.Stop();
                SB_LeverReturn.FillBehavior = FillBehavior.HoldEnd;
                LeverHandleActiveBackground.Visibility = Visibility.Visible;
                // Re-arms the coin sound for this drag.
                coinsPlayed = false;
                ((CompositeTransform)LeverHandle.RenderTransform).TranslateY = 0;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "LeverHandle_ManipulationStarted");
            }
        }

        private void LeverHandle_ManipulationDelta(object sender, ManipulationDeltaRoutedEventArgs e)
        {
            try
            {
                // The handle moves only while the new position stays between 0 and track height
                // minus handle height plus 10. A delta that would cross either bound is dropped
                // rather than clamped; with a 300-high track and a 60-high handle, the limit is
                // 250.
                double newY = ((CompositeTransform)LeverHandle.RenderTransform).TranslateY + e.Delta.Translation.Y;
                if (newY >= 0 && newY <= LeverTrack.ActualHeight - LeverHandle.ActualHeight + 10)
                {
                    ((CompositeTransform)LeverHandle.RenderTransform).TranslateY += e.Delta.Translation.Y;
                }
                // Going past 50 units plays the coin sound once per drag.
                if (((CompositeTransform)LeverHandle.RenderTransform).TranslateY > 50 && !coinsPlayed)
                {
                    coinsPlayed = true;
                    PlaySound(SlotSound.Coin);
                }
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "LeverHandle_ManipulationDelta");
            }
        }

        private void LeverHandle_ManipulationCompleted(object sender, ManipulationCompletedRoutedEventArgs e)
        {
            try
            {
                // The return animation runs on every release, but only a release beyond 50 units
                // starts a spin.
                SB_LeverReturn.Begin();
                if (((CompositeTransform)LeverHandle.RenderTransform).TranslateY > 50)
                {
                    StartSlotLoop();
                }
                LeverHandleActiveBackground.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "LeverHandle_ManipulationCompleted");
            }
        }
        //######################
        // Sound toggle
        private void ButtonToggleSoundOn_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                // Mutes future sounds only; players that were already created keep playing until
                // they end.
                musicStopped = true;
                ButtonToggleSoundOff.Visibility = Visibility.Visible;
                ButtonToggleSoundOn.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonToggleSoundOn_Tapped");
            }
        }

        private void ButtonToggleSoundOff_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                musicStopped = false;
                ButtonToggleSoundOff.Visibility = Visibility.Collapsed;
                ButtonToggleSoundOn.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonToggleSoundOff_Tapped");
            }
        }
        //######################
        // Navigation
        private async void HardwareButtons_BackPressed(object sender, BackPressedEventArgs e)
        {
            try
            {
                // The hardware back key always leads to MainPage, whatever the frame's back stack
                // holds; the event is marked handled first.
                e.Handled = true;
                await App.SecureNavigate(typeof(MainPage), null);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "HardwareButtons_BackPressed");
            }
        }

        private async void ButtonBuyCoins_Tapped(object sender, TappedRoutedEventArgs e)
        {
            try
            {
                await App.SecureNavigate(typeof(GetCoinsPage), null);
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "ButtonBuyCoins_Tapped");
            }
        }

        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            try
            {
                // Hooked here and unhooked in OnNavigatedFrom, so the handler acts only while this
                // page is shown.
                HardwareButtons.BackPressed += HardwareButtons_BackPressed;
                // An owned product shows a message and goes back before Init runs.
                if (e.Parameter != null && App.IAP.IsBuyed((IAPHelper.ProductId)e.Parameter))
                {
                    await App.DisplayMessage("You already own this plugin.", "", "ok");
                    Frame.GoBack();
                    return;
                }

                Init();
                // The loss streak is read from local settings with a default of 0. int.Parse
                // throws on a non-numeric value, and the catch reports it.
                totLost = int.Parse(Utils.GetSettings("slot_consLost", "0", false));
                if (e.Parameter == null)
                {
                    // Without a product parameter the whole page is disabled, and neither the
                    // product nor the coin balance is loaded.
                    IsEnabled = false;
                    return;
                }
                // The parameter is unboxed as an IAPHelper.ProductId, so any other parameter type
                // throws into the catch.
                CurrentProduct = (IAPHelper.ProductId)e.Parameter;
                TextBlockPrize.Text = CurrentProduct.ToString();
                // The coin balance comes from the roaming key slot_coins, with a default of 0.
                CurrentCoins = int.Parse(Utils.GetRoamingSettings("slot_coins", "0", false));
                TextBlockCredit.Text = CurrentCoins.ToString();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "Lucky.OnNavigateTo");
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            try
            {
                HardwareButtons.BackPressed -= HardwareButtons_BackPressed;
                // The reels are emptied on leaving; InitSlotSymbols, run from Loaded, rebuilds
                // them with 40 items each.
                wheel1Symbols.Clear();
                wheel2Symbols.Clear();
                wheel3Symbols.Clear();
            }
            catch (Exception ex)
            {
                App.DisplayMessage(ex, "OnNavigatedFrom");
            }
        }
        //######################
        // Show win message and unlock the prize
        async void ClaimPrize()
        {
            // Runs 6000 ms after a winning spin. After OK, BuyProductFromStore is called with the
            // won product and true, and the page goes back whatever that call returns.
            await App.DisplayMessage(
                "You win the " + CurrentProduct.ToString() + " plugin, congrats !!" +
                "\r\n" +
                "\r\n" +
                "Click 'OK' to install the free unlock.", "YOU WIN !!!", "ok");
            var result = await App.IAP.BuyProductFromStore(CurrentProduct, true);
            Frame.GoBack();
        }
        //######################
        // Award a free coin

        void AddFreeCoin()
        {
            // Refunds the spent coin on a free spin 5000 ms after the spin starts, then saves and
            // displays the new balance.
            CurrentCoins += 1;
            Utils.SaveRoamingSettings("slot_coins", CurrentCoins.ToString());
            TextBlockCredit.Text = CurrentCoins.ToString();
        }
    }
}
