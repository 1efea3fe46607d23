/*
 * Declares four internal one-method interfaces, each receiving the continuation event arguments
 * for a file open picker, file save picker, folder picker or web authentication broker.
 */
using Windows.ApplicationModel.Activation;

namespace MovieMaker;

internal interface IFileOpenPickerContinuable
{
    void ContinueFileOpenPicker(FileOpenPickerContinuationEventArgs args);
}

internal interface IFileSavePickerContinuable
{
    void ContinueFileSavePicker(FileSavePickerContinuationEventArgs args);
}

internal interface IFolderPickerContinuable
{
    void ContinueFolderPicker(FolderPickerContinuationEventArgs args);
}

internal interface IWebAuthenticationContinuable
{
    void ContinueWebAuthentication(WebAuthenticationBrokerContinuationEventArgs args);
}
