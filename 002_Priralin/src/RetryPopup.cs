/*
 * Shows an end-of-game popup that first plays an image sequence chosen by imID and only later adds
 * retry and exit controls. Update passes elapsed time to the ImagePlayer and counts drawTimer
 * down. Once drawTimer is at or below 2 s, it creates the controls once and lays them out every
 * frame; only when drawTimer reaches 0 are presses acted on. imPlay also picks the header image,
 * whether the score is shown and the layout. The free build adds a full-version button and an
 * interstitial advert.
 */
using UnityEngine;

//popup shown at the end of a game, offering retry or exit

public class RetryPopup : Messenger 
{
	private ImagePlayer imagePlayer;

	private int topheight;
	private string scoreString;
	private UIControl_TextureRegion topPic;		// image for top of popup
	private UIControl_Button retryButton;
	private UIControl_Button exitButton;
	private UIControl_Text scoreText;
	private UIControl_Button fullVersionButton;
	private int imPlay;
	private float drawTimer;
	
	private int exitIdx;

	//constructor sets up default conditions and values
	public RetryPopup(string sc, int imID)
	{
		imPlay = imID;
		topheight = 230;
		scoreString = sc;					// score to display
		topPic = null;
		
		UpdateSelections();
		drawTimer = 8.0f;

		// For an imID other than 0, 1 or 2, no player is made, and Update and OnGUI skip it.
		if (imPlay == 0){
			imagePlayer = new ImagePlayer("Graphics/SurvivorPlayer", this);
		}
		else if (imPlay == 1){
			imagePlayer = new ImagePlayer("Graphics/DeathPlayer", this);
		}
		else if (imPlay == 2){
			imagePlayer = new ImagePlayer("Graphics/TrialPlayer", this);
		}

		// Controls appear once drawTimer drops to 2 s, so at 11 s for imPlay 0 and at 6 s
		// otherwise; input is read after 13 s or 8 s.
		drawTimer = 8.0f;
		if (imPlay == 0){
			drawTimer = 13.0f;
		}
	}
	//add controls for pop-up
	public void AddControls()
	{
		// topPic marks that the controls exist. Update calls this every frame from the 2 s mark,
		// so without the check the controls would be added again each frame.
		if (topPic != null)
		{
			return;		// already made controls
		}
		if (imPlay == 0){
			topPic = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Survived_Top_Image");
		}
		else if (imPlay == 1){
			topPic = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Died_Top_Image");
		}
		else {
			topPic = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Trial_Top_Image");
		}
		UISystem.AddControl(topPic);

		retryButton = (UIControl_Button)UIControlFactory.Instance().CreateControl("Retry_Button");
		UISystem.AddControl(retryButton);

		exitButton = (UIControl_Button)UIControlFactory.Instance().CreateControl("Exit_Button");
		UISystem.AddControl(exitButton);

		if (game.isFree)
		{
			fullVersionButton = (UIControl_Button)UIControlFactory.Instance().CreateControl("FullVersion_Button");
			UISystem.AddControl(fullVersionButton);
		}

		scoreText = (UIControl_Text)UIControlFactory.Instance().CreateControl("Score_Text");
		scoreText.SetText(scoreString);
		if (imPlay != 2){
			UISystem.AddControl(scoreText);
		}

		UpdateControls();

		if (game.isFree)
		{
			Adverts.ShowInterstitial("Retry_Popup");
		}
	}

	//update with new screen size
	public void UpdateControls()
	{
		// The header is sized by height and given the width the ratio implies, then centred. If it
		// is wider than the screen, it is pinned to the screen width and its height is recomputed.
		// Example: on a 1280×1000 screen, height 240 gives width 1320, so nx is -20; the width
		// becomes 1280 and the height 232.7.
		float ratio = 80.0f/440.0f;
		float nheight = Screen.height * 0.24f;
		if (imPlay == 2){
			ratio = 0.375f;
			nheight = Screen.height * 0.5f;
		}
		float nwidth = nheight / ratio;
		float nx = 0.5f*(Screen.width - nwidth);
		if (nx < 0){
			nx = 0;
			nwidth = Screen.width;
			nheight = ratio * nwidth;
		}
		if (imPlay == 2){
			topPic.SetDimensions(new Rect(nx, Screen.height * 0.03f, nwidth, nheight));
		}
		else {
			topPic.SetDimensions(new Rect(nx, Screen.height * 0.07f, nwidth, nheight));
		}

		// The buttons use the same fit rule: 14% of the screen height tall and five times that
		// wide, so 140 by 700 on a 1000-pixel-high screen.
		ratio = 0.2f;
		nheight = Screen.height * 0.14f;
		nwidth = nheight / ratio;
		nx = 0.5f*(Screen.width - nwidth);
		if (nx < 0){
			nx = 0;
			nwidth = Screen.width;
			nheight = ratio * nwidth;
		}
		if (imPlay == 2)
		{
			retryButton.SetDimensions(new Rect(nx, Screen.height * 0.56f, nwidth, nheight));
			fullVersionButton.SetDimensions(new Rect(nx, Screen.height * 0.68f, nwidth, nheight));
			exitButton.SetDimensions(new Rect(nx, Screen.height * 0.8f, nwidth, nheight));
		}
		else if (game.isFree)
		{
			retryButton.SetDimensions(new Rect(nx, Screen.height * 0.47f, nwidth, nheight));
			fullVersionButton.SetDimensions(new Rect(nx, Screen.height * 0.61f, nwidth, nheight));
			scoreText.SetDimensions(new Rect(Screen.width * 0.47f, Screen.height * 0.4f, 1.0f, 1.0f));
			exitButton.SetDimensions(new Rect(nx, Screen.height * 0.75f, nwidth, nheight));
		}
		else
		{
			retryButton.SetDimensions(new Rect(nx, Screen.height * 0.57f, nwidth, nheight));
			scoreText.SetDimensions(new Rect(Screen.width * 0.47f, Screen.height * 0.43f, 1.0f, 1.0f));
			exitButton.SetDimensions(new Rect(nx, Screen.height * 0.75f, nwidth, nheight));
		}
	}

	//actions when control is selected
	private void CheckPresses() 
	{
		// fullVersionButton exists only in the free build. The three checks are independent, so
		// more than one can fire in the same frame.
		if (fullVersionButton != null && fullVersionButton.Clicked())
		{
			game.UpSell();
		}
		if (retryButton.IsPressed())
		{
			Analytics.LogEvent("Retry:RequestNewGame");
			game.MainScreen.RequestNewGame();
		}
		if (exitButton.IsPressed())
		{
			Analytics.LogEvent("Retry:GoToFrontScreen");
			game.The.GotoFrontScreen();
		}
	}

	private void UpdateSelections() 
	{
	}

	public void Update(float elapsed)
	{
		if (imagePlayer != null)
		{
			imagePlayer.Update(elapsed);
		}

		// The first phase only waits while the image sequence plays. The second builds and places
		// the controls without reading input. After that, presses are handled.
		if (drawTimer > 2.0)
		{
			drawTimer -= elapsed;
			return;
		}
		else if (drawTimer > 0.0f)
		{
			drawTimer -= elapsed;

			AddControls();
			UpdateControls();
			return;
		}

		AddControls();
		UpdateControls();
		CheckPresses();
	}

	public void OnGUI()
	{
		if (imagePlayer != null)
		{
			imagePlayer.OnGUI();
		}
	}
}
