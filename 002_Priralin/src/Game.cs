using UnityEngine;
using System;
using Priralin;

public class game : MonoBehaviour
{
	// sets up various flag that can be
	// easily toggled to debug and test certain things out
	public static bool DEV_SETUP = false; // If true, then you can toggle between trial/free with the following line of code (remember to path for free version)
	public static bool FORCE_TRIAL = false; // If true plus DEV_SETUP is true, then the trial version will be forced on (for testing)
	public static bool SOUND_OFF = false; // Turns the sound off. Useful to avoid devs to go crazy having to hear the sound loops for hours on end
	public static bool CANT_DIE = false; // Sets the client infinite hp pool
	public static bool SLOW_DIE = false; // Division factor for damage taken and hp blockage for the client
	public static bool FAST_DIE = false; // Multiplier factor for damage taken and hp blockage for the client
	public static bool ENABLE_CHEAT = false; // Useful to reset the cheats that are enabled through the NumCode stuff (like too fast playing)
	public static bool EXCEPTION_HANDLER_OFF = false; // Disables the exception handler for debugging
	public static int SKIP_LOOP = 0; // skips loop depending on its

	// <--

	public bool CHEAT = false;
	public static int MAX_SCORES_PER_LIST = 1000;
	/// <summary>
	/// Set in the constructor, so the most recently constructed instance is the one used.
	/// </summary>
	public static game The;
	public static float SLOW_DOWN = -0.5f;
	public static String HIGHSCORES_FILE = "SavedHighScores02.sav";


		
	private static FrontEndScreen	frontScreen;
	private static ExtrasScreen		extrasScreen;
	private static HospitalScreen	mainScreen;
	public static HospitalScreen MainScreen	{ get { return mainScreen;      }      }
		
	private static GameScreen	currentScreen;
	private int _scx = Screen.width;
	private int _scy = Screen.height;

	public game()
	{
		The = this;
		currentScreen = null;
		mainScreen = null;
		frontScreen = null;
		extrasScreen = null;
		CHEAT = false;
	}


    //------------ CONFIG FILE STUFF ----------
    static Priralin.ConfigFileContents gameConfig;
    public static Priralin.ConfigFileContents config
    {
        get
        {
            return gameConfig;
        }
    }

    public static bool isFree 
    {
        get
        {
            // Reads config, which is only set in Start; calling this before Start runs would
            // dereference null.
            return config.GetInt("free_version", 0) == 1;
        }
    }

    private void CheatDebugMenuOption(out string buttonText, bool pressed)
    {
        // The label shows the state before the press is applied, so it catches up on the next
        // call.
        buttonText = "Cheat " + (The.CHEAT ? "ON" : "OFF");
        if (pressed)
        {
            The.CHEAT = !The.CHEAT;
        }
    }

	public static void UpSell() 
    {
        Analytics.LogEvent("Upsell");

        if ( Application.platform == RuntimePlatform.Android )
        {
            if ( Middleware.GetAppStore() == AppStore.Amazon )
            {
                Application.OpenURL("http://links.example/game_amazon");
            }
            else
            {
                Application.OpenURL("http://links.example/game_android");
            }
        }
        else
        {
            Application.OpenURL("http://links.example/game_ios");
        }
    }

	private void Start() 
	{
        // Config must be parsed before Middleware.Init and before any use of isFree.
        gameConfig = Priralin.ConfigFileParser.ParseTextResource("Specific/Config");
        Middleware.Init(gameConfig, AppStore.GooglePlay);


 		Application.targetFrameRate = 60;
		useGUILayout = false;
		UISystem.SetMaxFontSize(36);
		
		SoundManager soundMan = SoundManager.The();
		// The order sets the background track index: 0 is the hospital music and 1 the front-end
		// music.
		soundMan.BackgroundNames = new String[2];
		soundMan.BackgroundNames[0] = "Music/HospitalMusic";
		soundMan.BackgroundNames[1] = "Music/FrontMusic";
		
		// UISystem and SoundManager setup must come before the screens are created and their Init
		// is called.
		UISystem.Initialise();
		
		mainScreen = new HospitalScreen();
		mainScreen.Init();

        frontScreen = new FrontEndScreen();
        frontScreen.Init();

        extrasScreen = new ExtrasScreen();
        extrasScreen.Init();
		
        // The screens must all be initialised before switching to the first one.
        GotoFrontScreen();

        DebugUtils.AddMenuOption(CheatDebugMenuOption);
	    Adverts.CacheMoreApps();
		
	}
	
	public void StartGame()
	{
		currentScreen = mainScreen;
		mainScreen.RequestNewGame();
	}
	
	public void GotoFrontScreen()
	{
		currentScreen = frontScreen;
		frontScreen.ShowScreen();
	}
    public void GotoExtrasScreen()
    {
        currentScreen = extrasScreen;
        extrasScreen.ShowScreen();
    }

	
	public static String ScoreToString(int score) 
	{
		
		String result = String.Empty;
		// Scores above 100000 hold a percentage in hundredths offset by 100000, so 105025 shows as
		// "Survivor!  50.25 %".
		if( score > 100000 ) 
		{
			result += "Survivor!  ";
			int percentHundreds = ( score - 100000 ) ;
			int percent = 	percentHundreds / 100;
			// The remainder is printed with two digits, so 5 hundredths shows as ".05".
			string various = (percentHundreds - 100 * percent).ToString("00");
			result += (percent + "." + various + " %");
			return result;		
		}
				
		// Other scores are hundredths of a second; 1234 gives 12 seconds and 34 hundredths. The
		// leading spaces roughly line up scores of different lengths.
		float seconds = score * 0.01f;
		int intSeconds = (int)(seconds);
		string hundredths = (score - 100 * intSeconds).ToString("00");
		
		if(intSeconds < 0) { intSeconds = 0; }
		
		if(intSeconds > 999)
		{
			result += (intSeconds + "." + hundredths + " seconds ");
		}
		else if(intSeconds > 99)
		{
			result += ("  " + intSeconds + "." + hundredths + " seconds ");
		}
		else if(intSeconds > 9)
		{
			result += ("    " + intSeconds + "." + hundredths + " seconds ");
		}
		else
		{
			result += ("     " + intSeconds + "." + hundredths + " seconds ");
		}
		
		return result;
	}
		
		
	void OnGUI() 
	{	
		if(currentScreen != null) 
		{
			currentScreen.OnGUI();
		}
	}
		
	void OnApplicationFocus(bool gained)
	{
		// While DEV_SETUP is on, focus and pause events are not passed on to the screens.
		if( !DEV_SETUP )
		{	
			if(currentScreen != null) 
			{
				currentScreen.OnApplicationFocus( gained);
			}
		}
	}

	
	void OnApplicationPause(bool pause)
	{
		if (pause) Middleware.OnPause(); else Middleware.OnResume();
		if( !DEV_SETUP )
		{
			if(currentScreen != null) 
			{
				currentScreen.OnApplicationPause( pause);
			}
		}
	}



	
	private void Update() 
	{
        Priralin.Profiler.StartFrame();
        // StartFrame must come before any section starts, because it zeroes the timings left from
        // the previous frame.
        Priralin.Profiler.StartSection( "Main loop" );

		float time = Time.deltaTime;
		CheckScreenRes();
		
		if(currentScreen != null)
		{
			currentScreen.Update(time);
		}
		Priralin.Profiler.StartSection( "UISystem.Update()" );
        UISystem.Update();
        // Each EndSection closes the most recently started section; this one closes the UISystem
        // section and the next closes Main loop.
        Priralin.Profiler.EndSection();

        UpsellConfig.Update();
        Middleware.Update();
				
        Priralin.Profiler.EndSection();

        // Sound updates run outside the Main loop section and are not counted in its time.
        SoundManager.The().UpdateSoundManager( time );
	}
	
	private void CheckScreenRes()
	{
		// Polled every frame, since the screen is told about size changes only through this check.
		if(_scx != Screen.width || _scy != Screen.height)
		{
			_scx = Screen.width;
			_scy = Screen.height;
			if(currentScreen != null) 
			{
				currentScreen.OnScreenResChanged();
			}
		}
	}
}
