/*
 * Restores the newest undo snapshot from the app's temporary "Undos" folder, resetting the undo
 * counters, calling CleanUndos with the next index and loading the chosen file through
 * OpenProject.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Ralrevia;
using Ralrevia.Base;
using Windows.Storage;

namespace MovieMaker
{
    public partial class MovieMakerEngine : Ralrevia.Base
    {
        #region save e load

        #region undo

        /// <summary>
        /// Returns true only when a snapshot is found, named by an integer and opened; an empty
        /// folder, no ._mm files, an unparsable name or any exception give false, the last also
        /// reported through RaiseError as critical.
        /// </summary>
        public async Task<bool> OpenLastSavedUndo(bool skipResetStreamSource = false)
        {
            try
            {
                currentUndoLevel = 0;
                maxUndoLevel = 0;

                if (undoFld == null)
                {
                    undoFld = await ApplicationData.Current.TemporaryFolder.CreateFolderAsync("Undos", CreationCollisionOption.OpenIfExists);
                }

                var files = await undoFld.GetFilesAsync();
                if (files == null || files.Count == 0)
                {
                    return false;
                }

                var undoFiles = files.Where(x => x.Name.ToLower().EndsWith("._mm"));
                if (undoFiles == null || undoFiles.Count() == 0)
                {
                    return false;
                }

                // The newest file by creation date wins; its name minus the extension must be an
                // integer, e.g. "12._mm" gives 12. The extension match ignores case but Replace
                // does not, so "12._MM" fails to parse.
                var file = undoFiles.OrderBy(x => x.DateCreated).LastOrDefault();

                var undoIndex = 0;
                if (!int.TryParse(file.Name.Replace("._mm", ""), out undoIndex))
                {
                    return false;
                }

                // Receives the index after the opened one (13 for "12._mm") and runs before the
                // project is opened.
                await CleanUndos(undoIndex + 1);

                await OpenProject(file, skipResetStreamSource, false);

                return true;
            }
            catch (Exception ex)
            {
                RaiseError(ex, "OpenLastSavedUndo", SeverityType.Sev_Critical);
                return false;
            }
        }

        #endregion

        #endregion

        public enum FadeTypeEnum
        {
            FadeIn = 0,
            FadeOut = 1,
        }

        public enum MoveDirectionEnum
        {
            left = 0,
            right = 1,
        }
    }
}
