#region

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Windows.ApplicationModel.DataTransfer;
using Windows.Phone.UI.Input;
using Windows.Media.Editing;
using Windows.Storage;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using Windows.Data.Xml.Dom;
using MovieMaker.Models;
using Ralrevia.IAPTools;

#endregion

namespace MovieMaker
{
    public sealed partial class MainPage
    {
        #region AppBarButtonCancel_Click
        /// <summary>
        ///     AppBarButtonCancel_Click event. Discards the work done with the current tool
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private async void AppBarButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // An open transitions popup is closed before the tool is left.
            if (isTransitionDialogOpened)
                popupTransitions.IsOpen = false;

            // The category list is only swapped back when nothing changed. With changes made, the
            // undo below restores the movie first.
            if (noChangeFlag && ToolBoxcategoryOpened)
            {
                ToolBoxcategoryOpened = false;
                ListboxToolBox.ItemsSource = dataSourceToolbarItems;
            }
                currentToolboxItem = ToolBarItemEnum._Undefined;
            App.HideStatusBar();
            // Edits made with this tool, or an empty movie, are rolled back to the undo level
            // saved on entering.
            if (!noChangeFlag || App.movieMaker.IsEmpty)
            {
                await movieMaker.OpenUndo(undoLevelBeforeEnteringTR, false);
            }


            // The rest of leaving the tool is shared with the hardware back button.
            HardwareButtons_BackPressed(sender,
                new Windows.Phone.UI.Input.BackPressedEventArgs());
        }
        #endregion
    }
}
