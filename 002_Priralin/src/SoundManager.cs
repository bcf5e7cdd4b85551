/*
 * Singleton MonoBehaviour that plays background music from Resources by index into
 * BackgroundNames, on a single AudioSource. The() makes the GameObject, component and AudioSource
 * on first call. PlayBackground starts a track at once through ForcePlay when nothing is playing;
 * otherwise it records a request that CheckBackgroundFade, driven by UpdateSoundManager each
 * frame, carries out. A pending track switch shows as requestedBackIdx differing from
 * playingBackIdx, a fade-in as totalFadeTime above zero, and a volume ramp as changeVolume at or
 * above zero. These cases are handled in that order.
 */
using UnityEngine;
public class SoundManager : MonoBehaviour
{
	static SoundManager instance = null;

	// Index into BackgroundNames: game.Start puts the front-end music at 1.
	public enum BG_Tracks { Front_Sadness = 1 }

	private string[] backgroundNames;
	private AudioSource playingBackground;
	private bool backGroundPlaying;
	
	public int playingBackIdx;
	int requestedBackIdx;
	float currFadetime;
	float totalFadeTime;
	float requestedVolume;
	float playingVolume;
	float changeVolume;
	float fadeSpeed;
	
	public SoundManager()
	{
		playingBackIdx = 0;
		requestedBackIdx = 0;
		currFadetime = -1.0f;
		totalFadeTime = -1.0f;
		playingVolume = 0.6f;
		requestedVolume = 0.6f;
		changeVolume = -1.0f;
		fadeSpeed = 0.2f;

	}

	public string[] BackgroundNames
	{
		get	
		{
			return backgroundNames;
		}
		set 
		{
			backgroundNames = value;
		}
	}
	public AudioSource PlayingBackground
	{
		get	
		{
			return playingBackground;
		}
	}
	
	/// <summary>
	/// This only sets a target. The ramp runs in CheckBackgroundFade's last branch, so only when no
	/// track switch or fade-in is pending. The speed is volume per second: going from 0.6 to 0.2 at
	/// 0.2 takes 2 s.
	/// </summary>
	public void ChangeVolume(float vol, float spd)
	{
		fadeSpeed = spd;

		if (playingVolume != vol)
		{
			changeVolume = vol;
		}
	}
	
	public void PlayBackground(int idx, float fadetime, float vol, bool loop)
	{
		if (game.SOUND_OFF)
		{
			return;
		}

		if (playingBackground.isPlaying == true)
		{
			// Asking for the current track again cancels any fade and just moves from the volume
			// reached toward the new volume.
			if (idx == playingBackIdx)	// already playing, or fading in, must want to change volume, or cancel a fade out
			{
				requestedBackIdx = idx;
				playingVolume = playingBackground.volume;
				if (playingVolume != vol)
				{
					changeVolume = vol;
				}	

				totalFadeTime = -1.0f;
			}
			else	// different music, being asked to fade, or instant change
			{
				// This only records the request. CheckBackgroundFade fades the current track out
				// over fadetime, then starts the new one. A fadetime of zero or less switches on
				// the next check.
				totalFadeTime = fadetime;
				currFadetime = fadetime;
				requestedVolume = vol;
				requestedBackIdx = idx;
			}
		}
		else
		{
			ForcePlay(idx, fadetime, vol, loop);
		}
	}
	public void PlayIntro(int idx)
	{
	}

	/// <summary>
	/// Stops whatever plays, loads the clip named at idx and starts it. With a positive fadetime it
	/// starts silent and CheckBackgroundFade's fade-in branch raises it. On a failed load it
	/// returns false after the old track has already been stopped, leaving both indices unchanged.
	/// </summary>
	private bool ForcePlay(int idx, float fadetime, float vol, bool loop)
	{
		if (game.SOUND_OFF)
		{
			return false;
		}

		if (playingBackground == null)
		{
			Debug.LogError("Audio source does not exist");
			return false;
		}
		if (playingBackground.isPlaying == true)
		{
			playingBackground.Stop();
		}

		string musicName = backgroundNames[idx];
		AudioClip clip = Resources.Load(musicName) as AudioClip;
		if (clip == null)
		{
			Debug.LogError("Error loading music " + musicName);
			return false;
		}

		playingBackground.clip = clip;
		playingBackground.loop = loop;
		playingBackground.Play();

		requestedBackIdx = idx;
		playingBackIdx = idx;
		playingVolume = vol;

		totalFadeTime = fadetime;
		currFadetime = fadetime;

		if (fadetime > 0)
		{
			playingBackground.volume = 0.0f;
		}
		else
		{
			playingBackground.volume = vol;
		}
		return true;
	}

	//check if there is a fade going on
	public void CheckBackgroundFade(float elapsed)
	{
		if (game.SOUND_OFF)
		{
			return;
		}


		if (requestedBackIdx != playingBackIdx)
		{
			// Fading out scales the volume by the time left. With a total of 2 s, 0.5 s left and
			// volume 0.6, it plays at 0.15. When the time runs out, the requested track starts
			// with its own fade-in.
			currFadetime -= elapsed;
			if (currFadetime < 0)	// end of fade change
			{
				float time = 0.0f;
				if (requestedBackIdx == (int)BG_Tracks.Front_Sadness)
				{
					time = 2.0f;
				}
				else
				{
					time = 0.5f;
				}

				// The new track fades in over 2 s for the Front_Sadness index and over 0.5 s for
				// any other.
				ForcePlay(requestedBackIdx, time, requestedVolume, true);
			}
			else
			{
				playingBackground.volume = playingVolume * currFadetime / totalFadeTime;
			}
		}
		else if (totalFadeTime > 0.0f)
		{
			currFadetime -= elapsed;
			if (currFadetime < 0.0f)	// end of fade change
			{
				playingBackground.volume = playingVolume;
				changeVolume = -1.0f;
				totalFadeTime = -1;
			}	
			else
			{
				// Fading in uses the elapsed share instead: with a total of 2 s, 0.5 s left and
				// volume 0.6, the volume is 0.45.
				playingBackground.volume = playingVolume * (totalFadeTime - currFadetime)/totalFadeTime;
			}
		}
		else if (changeVolume >= 0.0f)
		{
			float delta = changeVolume - playingVolume;
			float change = fadeSpeed * elapsed;
			// When the target is within one step, it snaps there rather than stepping past it and
			// swinging back the next frame.
			if ((delta < change) && (delta > -change))	// close enough
			{
				playingVolume = changeVolume;
				changeVolume = -1.0f;
			}
			else
			{
				if (delta < 0.0f)
				{
					delta = -change;
				}
				else
				{
					delta = change;
				}
					
				playingVolume += delta;
			}
			playingBackground.volume = playingVolume;
		}
	}

	public void ClearBackGround()
	{
		if (playingBackground.isPlaying == true)
		{
			playingBackground.Stop();
		}
	}

	public void UpdateSoundManager(float elapsed)
	{
		CheckBackgroundFade(elapsed);
	}
	
	public static SoundManager The()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("SoundManager");
			instance = go.AddComponent<SoundManager>();
			instance.playingBackground = go.AddComponent<AudioSource>();
		}

		if (instance == null || instance.playingBackground == null)
		{
			Debug.LogError("SoundManager creation failed");
			return null;
		}
		return instance;
	}
}
