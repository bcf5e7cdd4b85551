using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
	private AudioSource audioSource;
	//The MusicPlay is implemented as a singleton
	private static MusicPlayer instance;


	/// <summary>
	/// Creates the player lazily on first use. It can return null if creation fails, and then Play
	/// and Stop would throw.
	/// </summary>
	public static MusicPlayer The()
	{
        if (instance == null)
		{
            // Create object with ourselves as a component
            GameObject newObj = new GameObject("MusicPlayer");
            instance = newObj.AddComponent<MusicPlayer>();
            instance.audioSource = newObj.AddComponent<AudioSource>();
		}

        if ((instance == null) || (instance.audioSource == null))
		{
            Debug.LogError("MusicPlayer creation failed");
			return null;
		}

        return instance;
	}

	/// <summary>
	/// Keeps the player, and the music playing, alive across scene loads.
	/// </summary>
	public void Start()
	{
        // Prevent this object from being destroyed when loading new scenes
		DontDestroyOnLoad(gameObject);
	}
	
    /// <summary>
    /// Any clip that is playing is stopped before loading, so a failed load leaves silence.
    /// </summary>
    private bool PlayMusic(string filePath, bool loop = false)
	{
        // Fails if audio source is not set
        if (audioSource == null)
        {
            Debug.LogError("Audio source does not exist");
            return false;
        }

        // Stop current sound clip if playing
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }

        // Load music file as an AudioClip
        AudioClip ac = (Resources.Load(filePath) as AudioClip);
        // Fail if the sound could not be loaded
        if (ac == null)
        {
            Debug.LogError("Error loading music " + filePath);
            return false;
        }
        // Set the audio clip of the OBJ
        audioSource.clip = ac;
        // Set the loop along with the global audio option
        audioSource.loop = loop;
        // Start the music player
        audioSource.Play();

        return true;
	}
	
	/// <summary>
    /// Stops all music from playing
    /// </summary>
    private bool StopMusic()
	{
        // Fails if audio source does not exist
		if (audioSource == null)
		{
            Debug.LogError("Audio source does not exist");
			return false;
		}

        // Stop if playing
		if (audioSource.isPlaying)
		{
			audioSource.Stop();
		}

        return true;
	}

    /// <summary>
    /// A public API to play music from other scripts
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="loop"></param>
    /// <returns></returns>
    public static bool Play(string filePath, bool loop = false)
	{
        return The().PlayMusic(filePath, loop);
	}

	/// <summary>
    /// A public API to stop music from other scripts
	/// </summary>
	/// <returns></returns>
    public static bool Stop()
	{
        return The().StopMusic();
	}

}
