/*
 * Builds a vertical menu of title, song, wallpaper, more-games and back controls, fades it in from
 * a white overlay, and returns to the front screen after Back. ShowScreen resets the fade state
 * and calls AddStartControls, which lays the controls out. Update then advances fadeLevel and
 * polls buttons through CheckPresses. After Back it counts fadeOutLevel down and calls DoSelection
 * when that reaches zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExtrasScreen : GameScreen {
	public const int NUM_SELECTIONS = 2;

	ImagePlayer imagePlayer;
	float swapTimer = 0;
	public float fadeLevel = 0;
	/// <summary>
	/// 1000 means no fade-out is running; CheckPresses sets it to 1 to start one, and Update counts
	/// it down only while it lies between 0 and 10.
	/// </summary>
	public float fadeOutLevel = 1000;
	public float backgroundfadeLevel = 0;
	int currentSelected = 0;
	
	public bool bLoaded = false;
	
	public bool bFromStart = false;

	float fadeMod = 1.0f;
	
	/// <summary>
	/// Only case 0 is handled, and currentSelected is set only to 0 in this class, so a finished
	/// fade-out always leads to the front screen.
	/// </summary>
	void DoSelection() {
		switch (currentSelected) {
			case 0:
				game.The.GotoFrontScreen();
				break;
		}
	}
	
	#region Controls
	
	List<UIControl> allControls;
	UIControl_TextureRegion fadeOverlay;
	
	public void AddStartControls() {
		allControls = new List<UIControl>();
		allControls.Add(UIControlFactory.Instance().CreateControl("Extras_Title"));
		allControls.Add(UIControlFactory.Instance().CreateControl("Extras_Song"));
		allControls.Add(UIControlFactory.Instance().CreateControl("Extras_Wallpaper"));
		allControls.Add(UIControlFactory.Instance().CreateControl("Extras_MoreGames"));
		allControls.Add(UIControlFactory.Instance().CreateControl("Extras_Back"));
		
		float totalHeight = 0.0f;
		float scale = 1.0f;
		
		foreach(UIControl c in allControls) {
			totalHeight += c.Height();
			
			UISystem.AddControl(c);
		}
		
		// Shrinks every control by one shared factor when the stack is taller than the screen:
		// controls totalling 1200 pixels on an 800-pixel screen give a scale of 0.667.
		if (totalHeight > Screen.height) {
			scale = Screen.height/totalHeight;
		}
		
		// Heights are summed again after scaling because ScaleUniformlyToPixels takes an int, so
		// the truncated sizes are the ones that must be centred.
		totalHeight = 0.0f;
		foreach(UIControl c in allControls) {
			c.ScaleUniformlyToPixels((int)(c.Height()*scale), UIControl.Axis.Y);
			totalHeight += c.Height();
		}
		
		float ystart = (Screen.height-totalHeight)*0.5f;
		
		foreach (UIControl c in allControls) {
			c.SetPos((Screen.width-c.Width())/2.0f, ystart);
			ystart += c.Height();
		}
		
		fadeOverlay = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Fade_Overlay");
		UISystem.AddControl(fadeOverlay);
		
		UpdateControls();
	}
	
	public void UpdateControls() {
		fadeOverlay.SetDimensions(new Rect(0,0,Screen.width, Screen.height));
		
		float alpha = 0.0f;
		// Fade-out overrides fade-in when both apply; fadeOutLevel 0.25 gives alpha 0.75, so the
		// white overlay thickens as the count nears zero.
		if (fadeLevel < 1.0) {
			alpha = 1.0f-fadeLevel;
		}
		if (fadeOutLevel < 1.0) {
			alpha = 1.0f-fadeOutLevel;
		}
		
		fadeOverlay.SetColour(new Color(1,1,1,alpha));
	}
			
	#endregion
	
	public void ShowScreen() {
		currentSelected = 0;
		swapTimer = 0.0f;
		bLoaded = false;
		fadeLevel = 0;
		fadeOutLevel = 1000;
		backgroundfadeLevel = 0.0f;
		fadeMod = 1.0f;
		
		fadeLevel = 0;
		UISystem.RemoveAllControls();
		SoundManager.The().PlayBackground((int)SoundManager.BG_Tracks.Front_Sadness, 2.0f, 1.0f, true);
		AddStartControls();
	}
	
	void CheckPresses() {
		if (UISystem.ButtonClicked("Extras_Back")) {
			fadeOutLevel = 1.0f;
			bFromStart = false;
			backgroundfadeLevel = 1.0f;
			SoundManager.The().ChangeVolume(0, 1.2f);
		}
		else if (UISystem.ButtonClicked("Extras_Song")) {
			Analytics.LogEvent("Extras_Song");
			Application.OpenURL("http://content.example/content/song.mp3");
		}
		else if (UISystem.ButtonClicked("Extras_Wallpaper")) {
			Analytics.LogEvent("Extras_Wallpaper");
			Application.OpenURL("http://content.example/content/wallpaper.jpg");
		}
		else if (UISystem.ButtonClicked("Extras_MoreGames")) {
			Analytics.LogEvent("Extras_MoreGames");
			Adverts.ShowMoreApps();
		}
	}
	
	public override bool Update (float elapsed)
	{
		if (fadeLevel > 100) {	
			imagePlayer.Update(elapsed);
			return false;
		}
		
		if (fadeLevel < 1) {
			fadeLevel += elapsed;
		}
		
		if (fadeOutLevel <= 0.0f) {
			DoSelection();
			return false;
		}
		
		// While a fade-out runs, CheckPresses is skipped, so no further button is handled until
		// the screen changes.
		if (fadeOutLevel < 10.0f && fadeOutLevel > 0.0f) {
			fadeOutLevel -= elapsed*fadeMod;
		}
		else
			CheckPresses();
		
		UpdateControls();
		
		return false;
	}
}
