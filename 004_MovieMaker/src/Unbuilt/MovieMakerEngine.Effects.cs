namespace MovieMaker
{
	public partial class MovieMakerEngine : Ralrevia.Base
	{
		public async Task<MediaClip> AddSlowMotionEffect(MediaClip clip, double timeStretchRate, bool skipResetStreamSource = false, StorageFile encodeOnFile = null)
		{
			try
			{
				// The clip's thumbnail image, given the clip's trimmed duration, is passed with
				// the stretch rate to build the slowed video written to encodeOnFile.
				var item = await MovieMaker.Engine.GetThumbnailImage(clip);
				var location = await MovieMaker.Storage.GetFullPathImageFromIsoRelative(item);
				CoreExtensions.SlowVideo(new VideoFileInfo((await MovieMaker.Storage.GetTemporaryVideoFile()).Path, (await MovieMaker.Storage.GetTemporaryAudio()).Path, TrimmedDuration: clip.TrimmedDuration, AudioVolume: 0), timeStretchRate, new List<ImageFileInfo> { new ImageFileInfo(location, Duration: clip.TrimmedDuration) }, encodeOnFile.Path).Wait();
				return await MovieMaker.Engine.OpeniNPlaceHolderClip(encodeOnFile);
			}
			catch(Exception ex)
			{
				RaiseError(ex, "AddSlowMotionEffect", Ralrevia.SeverityType.Sev_Critical);
				// On failure the original clip is returned, so the caller still holds a usable
				// clip.
				return clip;
			}
		}

		public async Task AddUndo(int cont = 0)
		{
			return;
		}

		public async Task Undo(bool deleteAllRedos = false)
		{
			return;
		}

		public async Task Redo()
		{
			return;
		}

		public async Task CleanUndos(int fromIdxIncluded = 0)
		{
			try
			{
				var undosLocation = await GetUndosLocation();
				// Ordering by creation date makes the index the undo level, oldest first. The
				// extension check ignores case.
				var files = (await undosLocation.GetFilesAsync()).Where(x => x.Name.ToLower().EndsWith("._mm")).OrderBy(x => x.DateCreated);

				// Deletes the snapshot at fromIdxIncluded and every newer one.
				for(int i = fromIdxIncluded; i < files.Count(); i++)
				{
					await files.ElementAt(i).DeleteAsync();
				}
			}
			catch(Exception ex)
			{
				RaiseError(ex, "CleanUndos", Ralrevia.SeverityType.Sev_Critical);
			}
		}

		public async Task<bool> LastSavedUndoExists()
		{
			// True when GetLastSavedUndo returns a non-null result.
			return (await GetLastSavedUndo()) != null;
		}

		public async Task<bool> OpenUndo(int undoLevel, bool skipResetStreamSource = false)
		{
			try
			{
				// Only levels inside [0, maxUndoLevel) that differ from the current level are
				// looked up.
				if(undoLevel >= 0 && undoLevel < maxUndoLevel && undoLevel != currentUndoLevel)
				{
					var undosLocation = await GetUndosLocation();
					var files = (await undosLocation.GetFilesAsync()).Where(x => x.Name.ToLower().EndsWith("._mm")).OrderBy(x => x.DateCreated);

					if(files.Count() > undoLevel)
					{
						var file = files.ElementAt(undoLevel);
					}
				}

				return false;
			}
			catch(Exception ex)
			{
				RaiseError(ex, "OpenUndo", Ralrevia.SeverityType.Sev_Critical);
				return false;
			}
		}

		public async Task<bool> OpenLastSavedUndo(bool skipResetStreamSource = false)
		{
			return false;
		}
	}
}
