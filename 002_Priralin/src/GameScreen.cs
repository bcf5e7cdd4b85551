using UnityEngine;

/// <summary>
/// Base for screens, with an optional fade overlay driven by FadeOut and FadeIn; Update returns
/// true to have the screen removed.
/// </summary>
public abstract class GameScreen : Messenger {
	UIControl_TextureRegion fadeOverlay;
	
	float fadeOutTime;
	float fadeInTime;
	float currentFadeTime;
	
	int fadeOutOption;
	
	public GameScreen() {
		fadeOutTime = -1;
		fadeInTime = -1;
		currentFadeTime = 0;
		
		fadeOutOption = -1;
	}
	
	public virtual void Init() {
	}
	
	/// <summary>
	/// Creating the overlay lazily and only once avoids duplicate overlays when Update calls this
	/// every frame.
	/// </summary>
	public void AddFadeControl() {
		if (fadeOverlay != null)
			return;
		
		fadeOverlay = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Fade_Overlay");
		fadeOverlay.SetDimensions(new Rect(0,0,Screen.width, Screen.height));
		UISystem.AddControl(fadeOverlay);
	}
	
	public void RemoveFadeControl() {
		if (fadeOverlay == null)
			return;
		
		UISystem.RemoveControl(fadeOverlay);
		fadeOverlay = null;
	}
	
	 /* Fade the screen out over X seconds, with an optional custom callback option
	  */
	public void FadeOut(float time, int opt = -1) {
		fadeOutTime = time;
		fadeInTime = -1f;
		
		currentFadeTime = 0;
		
		fadeOutOption = opt;
	}
	
	 /* Fade the screen in over X seconds
	  */
	public void FadeIn(float time, int opt = -1) {
		fadeOutTime = -1;
		fadeInTime = time;
		
		currentFadeTime = 0;
		
		fadeOutOption = opt;
	}
	
	/* Called when first loaded
	 */
	public virtual void LoadRelativityContent() {
		
	}
	
	 /* Called for OnGUI events
	  */
	public virtual void OnGUI() {
		
	}
	 /* Called for OnApplicationFocus events
	  */
    public virtual void OnApplicationFocus(bool gain) {
	}
	 /* Called for OnApplicationPause events
	  */
    public virtual void OnApplicationPause(bool start) {
	}
	 /* Called after a screen res chage event. The default behaviour here is to just scale the fade overlay
	  * if it's in use.
	  */
	public virtual void OnScreenResChanged() {
		if (fadeOverlay != null) {
			fadeOverlay.SetDimensions(new Rect(0,0,Screen.width, Screen.height));	
		}
	}
	
	public virtual void OnFadedOut(int option) {
		
	}
	 /* Update this frame with the specified elapsed time. Returns whether or not this screen should
	  * be removed from the stack as a result of this update.
	  */
	public virtual bool Update(float elapsed) {
		if (fadeOutTime > 0f) {
			AddFadeControl();
			
			// Alpha runs from 1 at the start toward 0; with time 2 and 0.5 s gone, col is 0.75.
			float col = (fadeOutTime-currentFadeTime)/fadeOutTime;
			
			fadeOverlay.SetColour(new Color(1,1,1,col));
			
			currentFadeTime += elapsed;
			
			// The time is held at fadeOutTime afterwards, so OnFadedOut is called again on each
			// following frame while fadeOutTime stays positive.
			if (currentFadeTime > fadeOutTime) {
				OnFadedOut(fadeOutOption);
				currentFadeTime = fadeOutTime;
			}
			
		}
		else if (fadeInTime > 0f) {
			AddFadeControl();
			
			// Alpha runs from 1 at the start toward 0 over fadeInTime; with time 2 and 0.5 s gone,
			// col is 0.75.
			float col = (fadeInTime-currentFadeTime)/fadeInTime;
			
			fadeOverlay.SetColour(new Color(1,1,1,col));
			
			currentFadeTime += elapsed;
			
			if (currentFadeTime > fadeInTime) {
				// Clearing fadeInTime lets the next frame's else branch remove the overlay.
				fadeInTime = -1f;
				currentFadeTime = 0;
			}
		}
		else {
			RemoveFadeControl();
		}
		
		return false;
	}
}
