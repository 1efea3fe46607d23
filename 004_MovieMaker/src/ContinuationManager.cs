using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace MovieMaker
{
    /// <summary>
    /// Hands the result of a file open, file save or folder picker, or of a web sign-in, which
    /// reaches the app as a new activation, to the page shown in the root frame, when that page
    /// waits for it.
    /// </summary>
    internal class ContinuationManager
    {
        internal void Continue(IContinuationActivatedEventArgs args)
        {
            Frame rootFrame = Window.Current.Content as Frame;
            if (rootFrame == null)
                return;

            switch (args.Kind)
            {
                case ActivationKind.PickFileContinuation:
                    var fileOpenPickerPage = rootFrame.Content as IFileOpenPickerContinuable;
                    if (fileOpenPickerPage != null)
                        fileOpenPickerPage.ContinueFileOpenPicker(args as FileOpenPickerContinuationEventArgs);
                    break;

                case ActivationKind.PickSaveFileContinuation:
                    var fileSavePickerPage = rootFrame.Content as IFileSavePickerContinuable;
                    if (fileSavePickerPage != null)
                        fileSavePickerPage.ContinueFileSavePicker(args as FileSavePickerContinuationEventArgs);
                    break;

                case ActivationKind.PickFolderContinuation:
                    var folderPickerPage = rootFrame.Content as IFolderPickerContinuable;
                    if (folderPickerPage != null)
                        folderPickerPage.ContinueFolderPicker(args as FolderPickerContinuationEventArgs);
                    break;

                case ActivationKind.WebAuthenticationBrokerContinuation:
                    var webAuthenticationPage = rootFrame.Content as IWebAuthenticationContinuable;
                    if (webAuthenticationPage != null)
                        webAuthenticationPage.ContinueWebAuthentication(args as WebAuthenticationBrokerContinuationEventArgs);
                    break;
            }
        }
    }
}
