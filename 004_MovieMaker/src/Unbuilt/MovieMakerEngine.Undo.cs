namespace MovieMaker
{
    public partial class MovieMakerEngine
    {
        public async Task Undo(bool skipResetStreamSource = false)
        {
            try
            {
                // Level 0 is the oldest snapshot, so there is nothing earlier to open.
                if (currentUndoLevel == 0) return;
                currentUndoLevel = currentUndoLevel - 1;
                // The level is decremented before the file is loaded, so a failed load still
                // leaves the level moved.
                var inputFile = await undoFld.GetFileAsync(currentUndoLevel.ToString() + "._mm");
                await OpenProject(inputFile, skipResetStreamSource, false);
            }
            catch(Exception exc)
            {
                RaiseError(exc, "Undo");
            }
        }
    }
}
