/*
 * Downloads a JSON manifest from a content server, then steps through its entries and saves each
 * text or image file whose local revision differs. The constructor starts the manifest request.
 * Update must then be called repeatedly to move the state from CheckingForNewContent through
 * UpdatingLocalContent to Complete or Failed. The download handles, the parsed manifest and the
 * current index are shared by Update, Update_DownloadFiles and GetProgress, and Cleanup resets
 * them.
 */
using UnityEngine;
using LitJson;

public class ContentLoader
{
	private WWW www;
	private RemoteFile[] files;
	private int currentFileIndex = -1;
	private string contentURL;

	private WWW fileWWW;
	private RemoteFile currentFile;
	
	/// <summary>
	/// An empty or null URL logs an error and returns with the state left at NotStarted, so Update
	/// then does nothing.
	/// </summary>
	public ContentLoader(string contentURL)
	{
		Cleanup();
		if (contentURL == null || contentURL.Length == 0)
		{
			Middleware.LogError("Invalid url");
			return;
		}
		
		this.contentURL = contentURL;

		// A counter kept in PlayerPrefs is added as a query value and raised on every
		// construction, so successive loaders request different URLs: a stored 3 requests
		// /data.json?a=3 and leaves 4 for the next loader.
		int c = PlayerPrefs.GetInt("ContentLoaderCounter", 0);
		PlayerPrefs.SetInt("ContentLoaderCounter", c+1);

		string url = contentURL+"/data.json?a="+c;

		www = new WWW(url);
		state = State.CheckingForNewContent;
		errorMessage = null;
	}
	
	private void Cleanup()
	{
		www = null;
		files = null;
		currentFileIndex = -1;
		contentURL = null;

		fileWWW = null;
		currentFile = null;
	}
	
	private State state = State.NotStarted;
	
	public State GetState()
	{
		return state;
	}
	
	public enum State
	{ 
		NotStarted,
		CheckingForNewContent,
		UpdatingLocalContent,
		Complete,
		Failed
	}

	// -------------------------------------------

	private ErrorType errorType = ErrorType.None;
	private string errorMessage = null;
	
	public enum ErrorType
	{
		None,
		Error_Generic,
		Error_NotEnoughLocalSpace,
		Error_CantConnectToServer
	}
	
	public ErrorType GetErrorType()
	{
		return errorType;
	}
	
	public string GetErrorMessage()
	{
		return errorMessage;
	}

	// -------------------------------------------

	private void SetFailed(ErrorType error, string msg)
	{
		state = State.Failed;
		errorType = error;
		errorMessage = msg;
		if (fileWWW != null) fileWWW.Dispose();
	}
	
	public void Update()
	{
		switch (state)
		{
			case State.CheckingForNewContent:
				if (www == null)
				{
					Middleware.LogError("www is null");
					SetFailed(ErrorType.Error_Generic, "Download error.");
					break;
				}

				if (www.isDone)
				{
					if (www.error == null) 
					{
						state = State.UpdatingLocalContent;

						string txt = www.text;
						if (txt == null || txt.Length == 0)
						{
							Middleware.LogWarning("www.text is empty");
							SetFailed(ErrorType.Error_Generic, "Returned data is invalid.");
							break;
						}

						try
						{
							// The manifest is a JSON array of RemoteFile entries; malformed JSON
							// sets Failed.
							files =  JsonMapper.ToObject<RemoteFile[]>(txt);
						}
						catch (System.Exception e)
						{
							Middleware.LogWarning(e.Message);
							SetFailed(ErrorType.Error_Generic, "Returned data is invalid.");
							break;
						}

						state = State.UpdatingLocalContent;

						// A JSON null becomes an empty array, and Update_DownloadFiles then treats
						// an empty manifest as a failure.
						if (files == null)
							files = new RemoteFile[0];

						currentFileIndex = -1;
					}
					else
					{
						SetFailed(ErrorType.Error_CantConnectToServer, "Cannot connect to server.");
					}
				}
				break;
			case State.UpdatingLocalContent:
				Update_DownloadFiles();
				break;
			case State.Complete:
			case State.Failed:
				break;
		}
	}

	/// <summary>
	/// Handles at most one manifest entry per call. When no download is active, it advances to the
	/// next entry and either skips it or starts its download. When a download has finished, it
	/// saves the result and clears fileWWW so that the next call advances again.
	/// </summary>
	void Update_DownloadFiles()
	{
		if (contentURL == null || contentURL.Length == 0 || files == null || files.Length == 0)
		{
			Middleware.LogError("Invalid serverURL");
			SetFailed(ErrorType.Error_Generic, "Invalid server url.");
			return;
		}

 
		if (fileWWW == null)
		{
			currentFileIndex++;
			
			// Past the last entry the shared state is cleared before Complete is set, so
			// GetProgress answers from the Complete check and not from files.
			if (currentFileIndex >= files.Length)
			{
				Cleanup();
				Resources.UnloadUnusedAssets();
				state = State.Complete;
				return;
			}
			
			currentFile = files[currentFileIndex];
			
			// An entry with a rejected path or an unchanged local revision is skipped by returning
			// with fileWWW still null, so the next call moves to the following entry.
			if (!IsRelativeContentPath(currentFile.path))
			{
				Middleware.LogError("Invalid file path: "+currentFile.path);
				return;
			}
			
			if (Content.GetLocalFileRevision(currentFile.path) == currentFile.revision)
			{
				return;				
			}
			
			
			string newRemoteFilePath = contentURL+"/"+currentFile.path;
			fileWWW = new WWW(newRemoteFilePath);
			
			Resources.UnloadUnusedAssets();
		}
		
		if (fileWWW.isDone)
		{
			if (fileWWW.error != null)
			{
				Middleware.LogWarning(fileWWW.error + " url="+fileWWW.url);
				SetFailed(ErrorType.Error_CantConnectToServer, "Cannot connect to server");
				return;
			}
			
			
			
			if (currentFile.type == "png" || currentFile.type == "jpg")
			{
				if (fileWWW.texture == null)
				{
					Middleware.LogError("Failed downloading texture "+currentFile.path);
					SetFailed(ErrorType.Error_Generic, "Failed downloading file "+currentFile.path);
					return;
				}
				
				// A false return from the save is reported as lack of local space, and that ends
				// the whole update.
				if (!Content.SaveTexture(fileWWW.texture, currentFile.path, currentFile.revision))
                {
					SetFailed(ErrorType.Error_NotEnoughLocalSpace, "Not enough free space on device");
					return;
				}
			}
			else
			if (currentFile.type == "txt")
			{
				if (fileWWW.text == null)
				{
					Middleware.LogError("Failed downloading text asset "+currentFile.path);
					SetFailed(ErrorType.Error_Generic, "Failed downloading file "+currentFile.path);
					return;
				}

				if (!Content.SaveText(fileWWW.text, currentFile.path, currentFile.revision))
                {
					SetFailed(ErrorType.Error_NotEnoughLocalSpace, "Not enough free space on device");
					return;
				}
			}
			else
			{
				Middleware.LogError("Unhandled file type: "+currentFile.type);
			}
			
			fileWWW.Dispose();
			fileWWW = null;
		}
	}
	
	/// <summary>
	/// Accepts only non-null, non-rooted paths with no ".." segment, splitting on both slash kinds:
	/// "img/../x.png" is rejected while "img/a..b.png" passes.
	/// </summary>
	private static bool IsRelativeContentPath(string path)
	{
		if (path == null || System.IO.Path.IsPathRooted(path))
			return false;
		
		foreach (string segment in path.Split('/', '\\'))
		{
			if (segment == "..")
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// Returns the fraction of entries started so far. Once index 2 of an 8-entry manifest is
	/// reached it reports 2/8 = 0.25, and before the first entry it reports 0.
	/// </summary>
	public float GetProgress()
	{
		if (state == State.Complete)
			return 1f;
		
		if (files == null || currentFileIndex == -1)
			return 0;
		
		if (files.Length <= 0)
		{
			return 1f;
		}
		
		float ret = (float)currentFileIndex / files.Length;

		return ret;
	}
}
