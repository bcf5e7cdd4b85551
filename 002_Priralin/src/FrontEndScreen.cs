/*
 * Runs the title menu: a scaled background picture, New Game, More Games, and either a Full
 * Version or an Extras button depending on game.isFree, all under a white fade overlay. ShowScreen
 * resets state, rebuilds the controls and shows a fullscreen advert in the free build. Update
 * fades in, handles the immediate actions, and after New Game or Extras counts fadeOutLevel down.
 * When that count reaches zero, DoSelection starts the game or opens the extras screen.
 * UpdateControls runs every frame, so the layout follows the current screen size.
 */
using UnityEngine;

public class FrontEndScreen: GameScreen {
	public const int NUM_SELECTIONS = 2;

	ImagePlayer imagePlayer;
	float swapTimer = 0;
	public float fadeLevel = 0;
	public float fadeOutLevel = 1000;
	public float backgroundfadeLevel = 0;
	int currentSelected = 0;
	
	public bool bLoaded = false;
	
	public bool bFromStart = false;

	float fadeMod = 1.0f;
	
	/// <summary>
	/// currentSelected is set by CheckPresses just before a fade-out begins, and it is read here
	/// only once fadeOutLevel has dropped to zero.
	/// </summary>
	void DoSelection() {
		switch (currentSelected) {
			case 0:
				Analytics.LogEvent("New Game");
				game.The.StartGame();
				break;
			case 1:
				Analytics.LogEvent("Extras");
				game.The.GotoExtrasScreen();
				break;
		}
	}
	
	#region Controls
	
	UIControl_TextureRegion backPic;
	UIControl_Button newgameButton;
	UIControl_Button fullVersionButton;
	UIControl_Button extrasButton;
	UIControl_Button moreGamesButton;
	UIControl_Button exitButton;
	UIControl_TextureRegion fadeOverlay;
	
	public void AddStartControls() {
		if(game.isFree)
			backPic = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Death_BackgroundFree");
		else
			backPic = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Death_Background");
		UISystem.AddControl(backPic);
		
		newgameButton = (UIControl_Button)UIControlFactory.Instance().CreateControl("NewGame_Button");
		UISystem.AddControl(newgameButton);
		
		moreGamesButton = (UIControl_Button)UIControlFactory.Instance().CreateControl("MoreGames_Button");
		UISystem.AddControl(moreGamesButton);
		
		if(game.isFree) {
			fullVersionButton = (UIControl_Button)UIControlFactory.Instance().CreateControl("FullVersion_Button");
			UISystem.AddControl(fullVersionButton);
		} else {
			extrasButton = (UIControl_Button)UIControlFactory.Instance().CreateControl("Extras_Button");
			UISystem.AddControl(extrasButton);
		}
		
		exitButton = (UIControl_Button)UIControlFactory.Instance().CreateControl("Exit_Button");
		
		fadeOverlay = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Fade_Overlay");
		UISystem.AddControl(fadeOverlay);
		
		UpdateControls();
	}
	
	public void UpdateControls() {
		// The picture takes 45% of the screen height, sits 7% from the top and is centred
		// horizontally.
		float height = (int)((Screen.height)*0.45f);
		backPic.ScaleUniformlyToPixels((int)height, UIControl.Axis.Y);
		float width = (int)backPic.Width();
		
		float centerX = 0.5f*(Screen.width-width);
		float topY = Screen.height*0.07f;
		
		backPic.SetPos(centerX, topY);
		
		// Buttons
		
		float aspect = 0.2f;
		
		height = Screen.height*0.12f;
		width = height/aspect;
		
		centerX = 0.5f*(Screen.width-width);
		topY = Screen.height*0.6f;

		// Buttons are five times wider than they are tall; if that is wider than the screen they
		// fill the screen width instead. On a 400x1000 screen, height 120 gives width 600 and
		// centerX -100, so width becomes 400 and height 80.
		if (centerX<0.0f) {
			centerX = 0.0f;
			width = Screen.width;
			height = aspect*width;
		}
		
		newgameButton.SetDimensions(new Rect(centerX, topY, width, height));
		// The second button copies New Game's rectangle and moves down by its own height, so it
		// sits directly below.
		if(fullVersionButton != null) {
			fullVersionButton.SetDimensions(newgameButton.GetDimensions());
			fullVersionButton.Move(new Vector2(0.0f, fullVersionButton.Height()));
		}
		if(extrasButton != null) {
			extrasButton.SetDimensions(newgameButton.GetDimensions());
			extrasButton.Move(new Vector2(0.0f, extrasButton.Height()));
		}
		
		fadeOverlay.SetDimensions(new Rect(0,0,Screen.width, Screen.height));
		
		float alpha = 0.0f;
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
		
		if(game.isFree) {
			Adverts.ShowFullscreen("FrontEnd");
		}
	}
	
	void CheckPresses() {
		if (newgameButton.ClickedOnce()) {
			fadeOutLevel = 1.0f;
			bFromStart = false;
			backgroundfadeLevel = 1.0f;
			SoundManager.The().ChangeVolume(0, 1.2f);
			currentSelected = 0;
		}
		// This is checked after New Game without an else, so if both report a click in one frame
		// currentSelected ends at 1. AddStartControls does not create this button when game.isFree
		// is set, and then only New Game can start a fade-out.
		if (extrasButton != null && extrasButton.ClickedOnce()) {
			fadeOutLevel = 1.0f;
			bFromStart = false;
			backgroundfadeLevel = 1.0f;
			SoundManager.The().ChangeVolume(0, 1.2f);
			currentSelected = 1;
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
		
		// These two checks run before the fade-out check, so they respond even while a fade-out is
		// in progress. A More Games click also skips UpdateControls for that frame.
		if(fullVersionButton != null && fullVersionButton.Clicked()) {
			game.UpSell();
		}
		
		if(moreGamesButton.Clicked()) {
			Adverts.ShowMoreApps();
			return false;
		}
		
		if (fadeOutLevel < 10.0f && fadeOutLevel > 0.0f) {
			fadeOutLevel -= elapsed*fadeMod;
		}
		else
			CheckPresses();
		
		UpdateControls();
		
		return false;
	}
}
