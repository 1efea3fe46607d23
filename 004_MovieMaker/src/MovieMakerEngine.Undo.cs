/*
 * Keeps a numbered series of project snapshots, each saved as "<level>._mm" in an "Undos"
 * subfolder of the app's temporary folder. SaveUndo writes the next snapshot and deletes any
 * numbered above it. Redo steps forward through the snapshots, OpenUndo restores a chosen level
 * and drops later ones, and CleanUndos deletes snapshots from a given number upward. All of them
 * share currentUndoLevel, maxUndoLevel and undoFld, which is created lazily; SaveUndo needs
 * undoFld to be set already, for example by an earlier CleanUndos call. Errors go to RaiseError
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ralrevia;
using Ralrevia.Base;
using Windows.Storage;
using Windows.Storage.AccessCache;
using Windows.Storage.Streams;
using Windows.UI.Popups;
using Windows.UI.Xaml.Media;

namespace MovieMaker
{
    public partial class MovieMakerEngine
    {
        /// <summary>
        /// With clean true, this writes snapshot 0 and removes every higher one; otherwise it moves
        /// to the next number. Example: maxUndoLevel 3 gives current 3 and max 4, writes "4._mm",
        /// then CleanUndos(5) deletes 5 and above and leaves both levels at 4.
        /// </summary>
        public async Task SaveUndo(bool skipResetStreamSource = false, bool clean = false)
        {
            try
            {
                if(clean)
                {
                    currentUndoLevel = 0;
                    maxUndoLevel = 0;
                }
                else
                {
                    currentUndoLevel = maxUndoLevel;
                    maxUndoLevel = currentUndoLevel + 1;
                }

                // ReplaceExisting lets a save overwrite a snapshot number left over from an
                // earlier branch of edits.
                var outputFile = await undoFld.CreateFileAsync(maxUndoLevel.ToString() + "._mm", CreationCollisionOption.ReplaceExisting);
                await SaveProject(outputFile);
                // Besides deleting later snapshots, this call sets both levels to maxUndoLevel, so
                // nothing can be redone right after a save.
                await CleanUndos(maxUndoLevel + 1);
            }
            catch(Exception exc)
            {
                RaiseError(exc, "AddRedo");
            }

        }

        public async Task Redo()
        {
            try
            {
                // Already at the newest snapshot, so there is nothing to move forward to.
                if (currentUndoLevel == maxUndoLevel) return;
                currentUndoLevel = currentUndoLevel + 1;
                // GetFileAsync throws when the file is missing, so a gap in the numbering ends in
                // the catch below with currentUndoLevel already advanced.
                var inputFile = await undoFld.GetFileAsync(currentUndoLevel.ToString() + "._mm");
                if (inputFile == null) return;
                await OpenProject(inputFile, false, false);
            }
            catch (Exception exc)
            {
                RaiseError(exc, "Redo", SeverityType.Sev_Critical);
            }
        }



        /// <summary>
        /// Deletes every "&lt;n&gt;._mm" whose n is at least fromIdxIncluded and moves both levels
        /// to one below that number; the default of 0 removes all snapshots. Files whose names
        /// don't parse as integers are kept.
        /// </summary>
        public async Task CleanUndos(int fromIdxIncluded = 0)
        {
            try
            {
                int matched = 0;
                // For 0 or 1, both counters reset to 0 instead of going to fromIdxIncluded - 1.
                if (fromIdxIncluded <= 1)
                {
                    currentUndoLevel = 0;
                    maxUndoLevel = 0;
                }
                else
                {
                    currentUndoLevel = fromIdxIncluded - 1;
                    maxUndoLevel = fromIdxIncluded - 1;
                }

                if (undoFld == null) undoFld = await ApplicationData.Current.TemporaryFolder.CreateFolderAsync("Undos", CreationCollisionOption.OpenIfExists);
                IReadOnlyList<StorageFile> items = await undoFld.GetFilesAsync();
                if(items.Count > 0)
                {
                    IEnumerable<StorageFile> sources;
                    sources = items.Where(x => x.Name.ToLower().EndsWith("._mm"));
                    foreach (StorageFile fle in sources)
                    {
                        if (int.TryParse(fle.Name.Replace("._mm", ""), out matched))
                        {
                            if (matched >= fromIdxIncluded)
                            {
                                await fle.DeleteAsync();
                            }
                        }
                    }
                }
            }
            catch(Exception exc)
            {
                RaiseError(exc, "CleanUndos", SeverityType.Sev_Critical);
            }
        }


        /// <summary>
        /// The levels are zeroed first, so if no snapshot matches, they stay at 0 and the method
        /// returns false.
        /// </summary>
        public async Task<bool> OpenUndo(int undoLevel, bool skipResetStreamSource = false)
        {
            try
            {
                currentUndoLevel = 0;
                maxUndoLevel = 0;
                StorageFile matchedFle = null;
                if (undoFld == null) undoFld = await ApplicationData.Current.TemporaryFolder.CreateFolderAsync("Undos", CreationCollisionOption.OpenIfExists);
                IReadOnlyList<StorageFile> items = await undoFld.GetFilesAsync();
                if (items != null)
                {
                    if (items.Count > 0)
                    {
                        matchedFle = items.SingleOrDefault(x => x.Name.ToLower() == undoLevel.ToString() + "._mm");
                        if (matchedFle == null) return false;

                        // Truncating before loading drops every newer snapshot and sets both
                        // levels to undoLevel, or to 0 when undoLevel is 0 or less.
                        await CleanUndos(undoLevel + 1);
                        await OpenProject(matchedFle, skipResetStreamSource, false);
                        return true;
                    }
                }
                return false;
            }
            catch(Exception exc)
            {
                RaiseError(exc, "OpenUndo", SeverityType.Sev_Critical);
                return false;
            }
        }


        /// <summary>
        /// Returns true if any snapshot file is present, whatever its number.
        /// </summary>
        public async Task<bool> LastSavedUndoExists()
        {
            try
            {
                if (undoFld == null) undoFld = await ApplicationData.Current.TemporaryFolder.CreateFolderAsync("Undos", CreationCollisionOption.OpenIfExists);
                IReadOnlyList<StorageFile> items = await undoFld.GetFilesAsync();
                if (items != null)
                {
                    if (items.Count > 0)
                    {
                        StorageFile matchedFl = items.FirstOrDefault(x => x.Name.ToLower().EndsWith("._mm"));
                        return matchedFl != null;
                    }
                }
                return false;
            }
            catch (Exception exc)
            {
                RaiseError(exc, "LastSavedUndoExists", SeverityType.Sev_Critical);
                // A failure returns true, so callers treat an unreadable folder as one that holds
                // snapshots.
                return true;
            }
        }
    }
}
