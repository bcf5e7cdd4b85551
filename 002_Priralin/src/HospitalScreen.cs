/*
 * Runs one timed level in which four TimingButton objects follow schedules that Init builds, and
 * each frame drives the scene from a run clock, goTimer, taken from real time. Scored clicks
 * arrive in TimingButtonClicked, which adds to lifeRemaining (capped at MAX_LIFE) and spawns
 * TickCross markers kept in a singly linked list. lifeRemaining sets the light overlay and, from
 * 76 to 254 seconds, a central light that grows as life falls. Running out of life starts a
 * roughly one-second fade that ends in Dead. A run goes RequestNewGame, a countdown, NewGame, then
 * Update frames until Dead or Survived swaps every control for a RetryPopup.
 */
using UnityEngine;

public class HospitalScreen : GameScreen
{
    /// <summary>
    /// Size of both button arrays and the bound of each loop over them; Init fills indices 0 to 3
    /// and ResizeStaticControls indexes those four directly.
    /// </summary>
    private const int NUM_BUTTONS = 4;
    
    /// <summary>
    /// Starting and maximum value of lifeRemaining. TimingButtonClicked clamps to it and
    /// UpdateHospitalLights divides by it, so a life of 2 gives overlay alpha (5 - 2) / 5 = 0.6.
    /// </summary>
    private const int MAX_LIFE = 5;
    
    /// <summary>
    /// The TIME_ constants are seconds on goTimer. The eyes close from 68 to 74, the screen stays
    /// black until 254, the eyes reopen by 260, and the run counts as survived once goTimer passes
    /// 356.
    /// </summary>
    public const float TIME_EYECLOSE_START = 68.000F;
    
    public const float TIME_EYECLOSE_END = 74.000F;
    
    /// <summary>
    /// Sentinel for fadeOutLevel meaning no fade-out is running; any value above LEVEL_CHECK_FADE
    /// is treated as idle, so Update skips its fade-out branch.
    /// </summary>
    public const float LEVEL_FADE_INACTIVE = 1000.0F;
    
    /// <summary>
    /// Splits fadeOutLevel into two states: above 10 it is idle, below 10 Update counts it down.
    /// Death triggers set the level to 1 only while it is above 10, so a fade that is already
    /// running is not restarted.
    /// </summary>
    public const float LEVEL_CHECK_FADE = 10.0F;
    
    public const float TIME_EYEOPEN_START = 254.000F;
    
    public const float TIME_EYEOPEN_END = 260.000F;
    
    public const float TIME_GAME_COMPLETE = 356.000F;
    
    /// <summary>
    /// Four subliminal windows that UpdateSubPlayer tests with exclusive bounds. SUB1 ends where
    /// SUB2 starts, so at exactly 189 seconds neither window applies for that frame.
    /// </summary>
    public const float TIME_SUB1_START = 124.000F;
    
    public const float TIME_SUB1_END = 189.000F;
    
    public const float TIME_SUB2_START = 189.000F;
    
    public const float TIME_SUB2_END = 215.000F;
    
    public const float TIME_SUB3_START = 305.000F;
    
    public const float TIME_SUB3_END = 310.000F;
    
    public const float TIME_SUB4_START = 320.000F;
    
    public const float TIME_SUB4_END = 325.000F;
    
    public const float MUSIC_FADE_IN = 0.500F;
    
    public const float MUSIC_VOL = 1f;
    
    /// <summary>
    /// UpdateLightPos uses this value, 0.1, as the floor for lightPos and for its square.
    /// </summary>
    public const float MUSIC_DELAY = 0.1f;
    
    private UnityEngine.Vector2 B_POSITION = new UnityEngine.Vector2(0.375F, 0.625F);
    
    private UnityEngine.Vector2 B_POSITIONMID = new UnityEngine.Vector2(0.25F, 0.75F);
    
    private UnityEngine.Vector2 B_POSITIONLONG = new UnityEngine.Vector2(0.125F, 0.875F);
    
    private UnityEngine.Vector2 A_POSITION = new UnityEngine.Vector2(0.375F, 0.375F);
    
    private UnityEngine.Vector2 A_POSITIONMID = new UnityEngine.Vector2(0.25F, 0.25F);
    
    private UnityEngine.Vector2 A_POSITIONLONG = new UnityEngine.Vector2(0.125F, 0.125F);
    
    private UnityEngine.Vector2 C_POSITION = new UnityEngine.Vector2(0.625F, 0.375F);
    
    private UnityEngine.Vector2 C_POSITIONMID = new UnityEngine.Vector2(0.75F, 0.25F);
    
    private UnityEngine.Vector2 C_POSITIONLONG = new UnityEngine.Vector2(0.875F, 0.125F);
    
    private UnityEngine.Vector2 D_POSITION = new UnityEngine.Vector2(0.625F, 0.625F);
    
    private UnityEngine.Vector2 D_POSITIONMID = new UnityEngine.Vector2(0.75F, 0.75F);
    
    private UnityEngine.Vector2 D_POSITIONLONG = new UnityEngine.Vector2(0.875F, 0.875F);
    
    /// <summary>
    /// Four points on the line y = 0.5, spaced 0.2 apart, which Init gives to buttons 0 to 3 at
    /// position indices 155 and 160.
    /// </summary>
    private UnityEngine.Vector2 LINE_POSITION1 = new UnityEngine.Vector2(0.2F, 0.5F);
    
    private UnityEngine.Vector2 LINE_POSITION2 = new UnityEngine.Vector2(0.4F, 0.5F);
    
    private UnityEngine.Vector2 LINE_POSITION3 = new UnityEngine.Vector2(0.6F, 0.5F);
    
    private UnityEngine.Vector2 LINE_POSITION4 = new UnityEngine.Vector2(0.8F, 0.5F);
    
    /// <summary>
    /// Second argument of AddLoopTime and AddSecondLoopTime: BEAT_1 (0.25), BEAT_2 (0.75) or OFF
    /// (-1).
    /// </summary>
    private float BEAT_1 = 0.25F;
    
    private float BEAT_2 = 0.75F;
    
    private float BEAT_1A = 0f;
    
    private float BEAT_1B = 0.1f;
    
    private float BEAT_2A = 0.5f;
    
    private float BEAT_2B = 0.6f;
    
    private float OFF = -1;
    
    /// <summary>
    /// Buttons in the order B, A, C, D. pressButtons uses the same order, so CheckButtonPresses
    /// maps press control i straight to buttons[i].
    /// </summary>
    private TimingButton[] buttons = new TimingButton[NUM_BUTTONS];
    
    private UIControl_Button[] pressButtons = new UIControl_Button[NUM_BUTTONS];
    
    /// <summary>
    /// Run clock in seconds. Update recomputes it each frame as Time.realtimeSinceStartup minus
    /// goStartTime instead of summing elapsed, so frame timing errors do not pile up.
    /// RequestNewGame and NewGame reset it to 0.
    /// </summary>
    private float goTimer = 0;

    /// <summary>
    /// Set when a free build passes the trial time. It makes Dead choose popup mode 2 and turns
    /// subliminal images off.
    /// </summary>
    public bool bTrialKilled = false;

    /// <summary>
    /// Real-time start of the run. NewGame sets it, and game.SKIP_LOOP moves it earlier.
    /// </summary>
    private float goStartTime;

    /// <summary>
    /// Head of a singly linked list of TickCross markers chained through Next; AddTickCross appends
    /// new markers at the tail.
    /// </summary>
    protected TickCross tickCrossList = null;
    
    /// <summary>
    /// Health value. It starts at MAX_LIFE and is capped there, but it can go below zero; the trial
    /// cut-off sets it to -1. Outside the light phase, a value below 0.01 starts the death fade.
    /// </summary>
    private float lifeRemaining = 0f;

    /// <summary>
    /// Lagging copy of lifeRemaining that moves at most 0.5 per second and sets the size of the
    /// central light.
    /// </summary>
    private float lightPos = 0f;

    /// <summary>
    /// Sum of zen values from non-negative clicks only. Survived divides it by numZenScores, which
    /// counts every click.
    /// </summary>
    private float zenScore = 0f;

    private SubliminalImagePlayer subPlayer;
    
    // GUI Controls and such
    
    private UIControl_TextureRegion lightsImage;
    
    private UIControl_TextureRegion lightsOverlay;
    
    private UIControl_TextureRegion topEyelid;
    
    private UIControl_TextureRegion bottomEyelid;
    
    private UIControl_TextureRegion blankBlack;
    
    private UIControl_TextureRegion sideBarLeft;
    
    private UIControl_TextureRegion sideBarRight;
    
    private UIControl_TextureRegion theLight;
    
    private UIControl_TextureRegion fadeOverlay;
    
    /// <summary>
    /// Each flag records whether its control is currently in UISystem, so the Add and Remove calls
    /// made every frame insert or remove it at most once.
    /// </summary>
    private bool bBlackAdded;
    
    private bool bEyelidsAdded;
    
    private bool bTheLightAdded;
    
    // resettable Timer variables;
    
    public float fadeInLevel = 0f;
    
    /// <summary>
    /// fadeInLevel rises from 0 by elapsed until it reaches 1, and the overlay alpha is 1 minus
    /// that value, so the screen clears over about a second. fadeOutLevel rests at
    /// LEVEL_FADE_INACTIVE. A death sets it to 1, Update subtracts elapsed, and Dead runs when it
    /// reaches 0.
    /// </summary>
    public float fadeOutLevel = LEVEL_FADE_INACTIVE;
    
    private int numZenScores = 0;
    
    /// <summary>
    /// Sequence number given to each new TickCross; RequestNewGame restarts it at 0.
    /// </summary>
    private int tickIdx = 0;
    
    /// <summary>
    /// Countdown to NewGame. Update decrements it only while it is above -10. NewGame sets it to
    /// -100 to switch the countdown off, and RequestNewGame restarts it at 1.
    /// </summary>
    private float newGameTimer = 2f;

    /// <summary>
    /// Fraction of Screen.width given to each side bar. A value of 0.15 leaves 70% for the middle:
    /// at 1280 pixels, each bar is 192 wide and the middle is 896.
    /// </summary>
    private float screenEdgeMargin = 0.15f;
    
    /// <summary>
    /// Non-null once the run has ended in Dead or Survived. While it is set, Update only updates
    /// the popup, and losing focus or pausing no longer calls Dead. NewGame clears it.
    /// </summary>
    private RetryPopup retryPopup = null;

    /// <summary>
    /// Creates the subliminal player once per screen, with the same edge margin as the side bars.
    /// </summary>
    public HospitalScreen () : base ()
	{
		this.subPlayer = new SubliminalImagePlayer ("Graphics/SubImages", this);
		this.subPlayer.ScreenEdgeMargin = screenEdgeMargin;
	}
	
	public float MidScreenWidth()
	{
		return Screen.width * (1F - 2F * screenEdgeMargin);
	}

	public float MidScreenLeft()
	{
		return Screen.width * screenEdgeMargin;
	}

    /// <summary>
    /// Builds the four button schedules. Each Init...Times count equals the number of matching Add
    /// calls that follow it (67, 38 and 53 for button B), so keep the two in step when editing.
    /// Within each table, the first argument rises from one entry to the next.
    /// </summary>
    public override void Init()
    {		
buttons[0] = new TimingButton (this, TimingButton.ButtonType_ButtonB);

buttons[0].Position = B_POSITION;

// Button B's main table: 67 entries, from index 10 through 184.
buttons[0].InitLoopTimes (67);

buttons[0].AddLoopTime (10, BEAT_1);

buttons[0].AddLoopTime (16, OFF);

buttons[0].AddLoopTime (17, BEAT_1);

buttons[0].AddLoopTime (18, OFF);

buttons[0].AddLoopTime (20, BEAT_1);

buttons[0].AddLoopTime (21, OFF);

buttons[0].AddLoopTime (23, BEAT_1);

buttons[0].AddLoopTime (36, OFF);

buttons[0].AddLoopTime (37, BEAT_1);

buttons[0].AddLoopTime (38, OFF);

buttons[0].AddLoopTime (40, BEAT_1);

buttons[0].AddLoopTime (48, OFF);

buttons[0].AddLoopTime (53, BEAT_1);

buttons[0].AddLoopTime (66, OFF);

buttons[0].AddLoopTime (67, BEAT_1);

buttons[0].AddLoopTime (68, OFF);

buttons[0].AddLoopTime (70, BEAT_1);

buttons[0].AddLoopTime (71, OFF);

buttons[0].AddLoopTime (72, BEAT_2);

buttons[0].AddLoopTime (73, OFF);

buttons[0].AddLoopTime (74, BEAT_1);

buttons[0].AddLoopTime (75, OFF);

buttons[0].AddLoopTime (79, BEAT_1);

buttons[0].AddLoopTime (81, BEAT_2);

buttons[0].AddLoopTime (82, OFF);

buttons[0].AddLoopTime (83, BEAT_1);

buttons[0].AddLoopTime (84, OFF);

buttons[0].AddLoopTime (85, BEAT_2);

buttons[0].AddLoopTime (86, OFF);

buttons[0].AddLoopTime (88, BEAT_1);

buttons[0].AddLoopTime (89, OFF);

buttons[0].AddLoopTime (90, BEAT_2);

buttons[0].AddLoopTime (91, OFF);

buttons[0].AddLoopTime (92, BEAT_2);

buttons[0].AddLoopTime (93, OFF);

buttons[0].AddLoopTime (94, BEAT_1);

buttons[0].AddLoopTime (95, OFF);

buttons[0].AddLoopTime (99, BEAT_1);

buttons[0].AddLoopTime (101, BEAT_2);

buttons[0].AddLoopTime (102, OFF);

buttons[0].AddLoopTime (103, BEAT_1);

buttons[0].AddLoopTime (104, OFF);

buttons[0].AddLoopTime (105, BEAT_2);

buttons[0].AddLoopTime (106, OFF);

buttons[0].AddLoopTime (108, BEAT_1);

buttons[0].AddLoopTime (109, OFF);

buttons[0].AddLoopTime (110, BEAT_2);

buttons[0].AddLoopTime (111, OFF);

buttons[0].AddLoopTime (112, BEAT_2);

buttons[0].AddLoopTime (113, OFF);

buttons[0].AddLoopTime (114, BEAT_1);

buttons[0].AddLoopTime (115, OFF);

buttons[0].AddLoopTime (119, BEAT_1);

buttons[0].AddLoopTime (121, BEAT_1);

buttons[0].AddLoopTime (128, OFF);

buttons[0].AddLoopTime (129, BEAT_1);

buttons[0].AddLoopTime (138, OFF);

buttons[0].AddLoopTime (140, BEAT_1);

buttons[0].AddLoopTime (141, BEAT_1);

buttons[0].AddLoopTime (148, OFF);

buttons[0].AddLoopTime (149, BEAT_1);

buttons[0].AddLoopTime (158, OFF);

buttons[0].AddLoopTime (160, BEAT_1);

buttons[0].AddLoopTime (161, BEAT_1);

buttons[0].AddLoopTime (168, OFF);

buttons[0].AddLoopTime (169, BEAT_1);

buttons[0].AddLoopTime (184, OFF);

// Only buttons 0 and 2 get a second table. This one has 38 entries: OFF at 0 and 121, then BEAT_2
// beats from 123 to 176.
buttons[0].InitSecondLoopTimes (38);

buttons[0].AddSecondLoopTime (0, OFF);
buttons[0].AddSecondLoopTime (121, OFF);
buttons[0].AddSecondLoopTime (123, BEAT_2);
buttons[0].AddSecondLoopTime (124, OFF);
buttons[0].AddSecondLoopTime (127, BEAT_2);
buttons[0].AddSecondLoopTime (128, OFF);
buttons[0].AddSecondLoopTime (131, BEAT_2);
buttons[0].AddSecondLoopTime (132, OFF);
buttons[0].AddSecondLoopTime (134, BEAT_2);
buttons[0].AddSecondLoopTime (135, OFF);
buttons[0].AddSecondLoopTime (136, BEAT_2);
buttons[0].AddSecondLoopTime (138, OFF);
buttons[0].AddSecondLoopTime (139, BEAT_2);
buttons[0].AddSecondLoopTime (140, OFF);
buttons[0].AddSecondLoopTime (141, OFF);
buttons[0].AddSecondLoopTime (143, BEAT_2);
buttons[0].AddSecondLoopTime (144, OFF);
buttons[0].AddSecondLoopTime (147, BEAT_2);
buttons[0].AddSecondLoopTime (148, OFF);
buttons[0].AddSecondLoopTime (151, BEAT_2);
buttons[0].AddSecondLoopTime (152, OFF);
buttons[0].AddSecondLoopTime (154, BEAT_2);
buttons[0].AddSecondLoopTime (155, OFF);
buttons[0].AddSecondLoopTime (156, BEAT_2);
buttons[0].AddSecondLoopTime (158, OFF);
buttons[0].AddSecondLoopTime (159, BEAT_2);
buttons[0].AddSecondLoopTime (160, OFF);
buttons[0].AddSecondLoopTime (161, OFF);
buttons[0].AddSecondLoopTime (163, BEAT_2);
buttons[0].AddSecondLoopTime (164, OFF);
buttons[0].AddSecondLoopTime (167, BEAT_2);
buttons[0].AddSecondLoopTime (168, OFF);
buttons[0].AddSecondLoopTime (171, BEAT_2);
buttons[0].AddSecondLoopTime (172, OFF);
buttons[0].AddSecondLoopTime (174, BEAT_2);
buttons[0].AddSecondLoopTime (175, OFF);
buttons[0].AddSecondLoopTime (176, BEAT_2);
buttons[0].AddSecondLoopTime (177, OFF);

// 53 entries mixing fixed and random positions. At every index where all four buttons have a fixed
// entry, they sit on four different letters' diagonals. For example, at 28 button B is on D's
// spot, A on B's, C on A's and D on C's.
buttons[0].InitPositionTimes(53);

buttons[0].AddPositionLoop(B_POSITION, 0); 
buttons[0].AddPositionLoop(B_POSITION, 24);
buttons[0].AddPositionLoop(D_POSITION, 28);
buttons[0].AddPositionLoop(C_POSITION, 32);
buttons[0].AddPositionLoop(A_POSITION, 36);
buttons[0].AddPositionLoop(B_POSITION, 40);
buttons[0].AddPositionLoop(B_POSITION, 44);
buttons[0].AddPositionLoop(C_POSITION, 47);
buttons[0].AddPositionLoop(C_POSITION, 56);
buttons[0].AddPositionLoop(A_POSITION, 59);
buttons[0].AddPositionLoop(B_POSITION, 62);
buttons[0].AddPositionLoop(D_POSITION, 65);
buttons[0].AddPositionLoop(C_POSITION, 68);
buttons[0].AddPositionLoop(A_POSITION, 71);
buttons[0].AddPositionLoop(B_POSITION, 74);
buttons[0].AddPositionLoop(B_POSITION, 76);
buttons[0].AddPositionLoop(D_POSITIONMID, 79);
buttons[0].AddPositionLoop(C_POSITIONMID, 82);
buttons[0].AddPositionLoop(A_POSITIONMID, 84);
buttons[0].AddPositionLoop(B_POSITIONLONG, 86);
buttons[0].AddPositionLoop(D_POSITIONLONG, 88);
buttons[0].AddPositionLoop(C_POSITIONMID, 90);
buttons[0].AddPositionLoop(A_POSITION, 92);
// From 94 to 115 this button takes random positions, then returns to its home spot at 117.
buttons[0].AddRandomPositionLoop (94);
buttons[0].AddRandomPositionLoop (96);
buttons[0].AddRandomPositionLoop (97);
buttons[0].AddRandomPositionLoop (100);
buttons[0].AddRandomPositionLoop (101);
buttons[0].AddRandomPositionLoop (104);
buttons[0].AddRandomPositionLoop (105);
buttons[0].AddRandomPositionLoop (107);
buttons[0].AddRandomPositionLoop (110);
buttons[0].AddRandomPositionLoop (115);
buttons[0].AddPositionLoop (B_POSITION, 117);
buttons[0].AddPositionLoop (B_POSITION, 130);
buttons[0].AddPositionLoop (B_POSITIONLONG, 135);
buttons[0].AddPositionLoop (A_POSITIONLONG, 140);
buttons[0].AddPositionLoop (B_POSITIONLONG, 145);
buttons[0].AddPositionLoop (D_POSITIONLONG, 150);
// At 155 and 160 all four buttons line up on the LINE positions; this one is at x 0.2.
buttons[0].AddPositionLoop (LINE_POSITION1, 155);
buttons[0].AddPositionLoop (LINE_POSITION1, 160);
buttons[0].AddRandomPositionLoop (163);
buttons[0].AddRandomPositionLoop (165);
buttons[0].AddRandomPositionLoop (166);
buttons[0].AddRandomPositionLoop (168);
buttons[0].AddRandomPositionLoop (171);
buttons[0].AddRandomPositionLoop (172);
buttons[0].AddRandomPositionLoop (173);
buttons[0].AddRandomPositionLoop (174);
buttons[0].AddRandomPositionLoop (175);
buttons[0].AddRandomPositionLoop (176);
buttons[0].AddRandomPositionLoop (177);
// Index 179 puts each button back at its home position after the last random run.
buttons[0].AddPositionLoop (B_POSITION, 179);
// No button gets any alpha entries.
buttons[0].InitAlphaTimes (0);

// Button A has no second loop table.
buttons[1] = new TimingButton (this, TimingButton.ButtonType_ButtonA);

buttons[1].Position = A_POSITION;

// 98 entries, the most of the four buttons.
buttons[1].InitLoopTimes (98);

buttons[1].AddLoopTime (10, OFF);

buttons[1].AddLoopTime (13, BEAT_2);

buttons[1].AddLoopTime (15, OFF);

buttons[1].AddLoopTime (16, BEAT_2);

buttons[1].AddLoopTime (17, OFF);

buttons[1].AddLoopTime (18, BEAT_2);

buttons[1].AddLoopTime (19, OFF);

buttons[1].AddLoopTime (21, BEAT_1);

buttons[1].AddLoopTime (22, BEAT_1);

buttons[1].AddLoopTime (23, OFF);

buttons[1].AddLoopTime (25, BEAT_2);

buttons[1].AddLoopTime (29, OFF);

buttons[1].AddLoopTime (36, BEAT_2);

buttons[1].AddLoopTime (37, OFF);

buttons[1].AddLoopTime (38, BEAT_2);

buttons[1].AddLoopTime (39, OFF);

buttons[1].AddLoopTime (48, BEAT_1);

buttons[1].AddLoopTime (53, OFF);

buttons[1].AddLoopTime (55, BEAT_2);

buttons[1].AddLoopTime (59, OFF);

buttons[1].AddLoopTime (66, BEAT_2);

buttons[1].AddLoopTime (67, OFF);

buttons[1].AddLoopTime (68, BEAT_2);

buttons[1].AddLoopTime (69, OFF);

buttons[1].AddLoopTime (71, BEAT_2);

buttons[1].AddLoopTime (72, OFF);

buttons[1].AddLoopTime (73, BEAT_2);

buttons[1].AddLoopTime (74, OFF);

buttons[1].AddLoopTime (75, BEAT_1);

buttons[1].AddLoopTime (77, OFF);

buttons[1].AddLoopTime (81, BEAT_1);

buttons[1].AddLoopTime (82, OFF);

buttons[1].AddLoopTime (83, BEAT_2);

buttons[1].AddLoopTime (84, OFF);

buttons[1].AddLoopTime (85, BEAT_1);

buttons[1].AddLoopTime (87, BEAT_2);

buttons[1].AddLoopTime (88, OFF);

buttons[1].AddLoopTime (89, BEAT_1);

buttons[1].AddLoopTime (90, OFF);

buttons[1].AddLoopTime (91, BEAT_2);

buttons[1].AddLoopTime (92, OFF);

buttons[1].AddLoopTime (93, BEAT_2);

buttons[1].AddLoopTime (94, OFF);

buttons[1].AddLoopTime (95, BEAT_1);

buttons[1].AddLoopTime (97, OFF);

buttons[1].AddLoopTime (101, BEAT_1);

buttons[1].AddLoopTime (102, OFF);

buttons[1].AddLoopTime (103, BEAT_2);

buttons[1].AddLoopTime (104, OFF);

buttons[1].AddLoopTime (105, BEAT_1);

buttons[1].AddLoopTime (107, BEAT_2);

buttons[1].AddLoopTime (108, OFF);

buttons[1].AddLoopTime (109, BEAT_1);

buttons[1].AddLoopTime (110, OFF);

buttons[1].AddLoopTime (111, BEAT_2);

buttons[1].AddLoopTime (112, OFF);

buttons[1].AddLoopTime (113, BEAT_2);

buttons[1].AddLoopTime (114, OFF);

buttons[1].AddLoopTime (115, BEAT_1);

buttons[1].AddLoopTime (117, OFF);

buttons[1].AddLoopTime (121, BEAT_1);

buttons[1].AddLoopTime (124, OFF);

buttons[1].AddLoopTime (125, BEAT_2);

buttons[1].AddLoopTime (130, BEAT_1);

buttons[1].AddLoopTime (131, OFF);

buttons[1].AddLoopTime (132, BEAT_2);

buttons[1].AddLoopTime (133, OFF);

buttons[1].AddLoopTime (134, BEAT_1);

buttons[1].AddLoopTime (135, BEAT_2);

buttons[1].AddLoopTime (136, OFF);

buttons[1].AddLoopTime (137, BEAT_1);

buttons[1].AddLoopTime (138, BEAT_2);

buttons[1].AddLoopTime (140, BEAT_1);

buttons[1].AddLoopTime (141, BEAT_1);

buttons[1].AddLoopTime (144, OFF);

buttons[1].AddLoopTime (145, BEAT_2);

buttons[1].AddLoopTime (150, BEAT_1);

buttons[1].AddLoopTime (151, OFF);

buttons[1].AddLoopTime (152, BEAT_2);

buttons[1].AddLoopTime (153, OFF);

buttons[1].AddLoopTime (154, BEAT_1);

buttons[1].AddLoopTime (155, BEAT_2);

buttons[1].AddLoopTime (156, OFF);

buttons[1].AddLoopTime (157, BEAT_1);

buttons[1].AddLoopTime (158, BEAT_2);

buttons[1].AddLoopTime (160, BEAT_1);

buttons[1].AddLoopTime (161, BEAT_2);

buttons[1].AddLoopTime (163, OFF);

buttons[1].AddLoopTime (164, BEAT_2);

buttons[1].AddLoopTime (165, BEAT_1);

buttons[1].AddLoopTime (166, BEAT_2);

buttons[1].AddLoopTime (167, BEAT_1);

buttons[1].AddLoopTime (169, BEAT_2);

buttons[1].AddLoopTime (171, BEAT_1);

buttons[1].AddLoopTime (172, BEAT_2);

buttons[1].AddLoopTime (174, OFF);

buttons[1].AddLoopTime (175, BEAT_1);

buttons[1].AddLoopTime (184, OFF);

buttons[1].InitPositionTimes(53);

buttons[1].AddPositionLoop(A_POSITION, 0); 
buttons[1].AddPositionLoop(A_POSITION, 24);
buttons[1].AddPositionLoop(B_POSITION, 28);
buttons[1].AddPositionLoop(D_POSITION, 32);
buttons[1].AddPositionLoop(C_POSITION, 36);
buttons[1].AddPositionLoop(A_POSITION, 40);
buttons[1].AddPositionLoop(A_POSITION, 48);
buttons[1].AddPositionLoop(D_POSITION, 51);
buttons[1].AddPositionLoop(D_POSITION, 56);
buttons[1].AddPositionLoop(B_POSITION, 59);
buttons[1].AddPositionLoop(D_POSITION, 62);
buttons[1].AddPositionLoop(C_POSITION, 65);
buttons[1].AddPositionLoop(A_POSITION, 68);
buttons[1].AddPositionLoop(B_POSITION, 71);
buttons[1].AddPositionLoop(D_POSITION, 74);
buttons[1].AddPositionLoop(D_POSITION, 76);
buttons[1].AddPositionLoop(C_POSITIONMID, 79);
buttons[1].AddPositionLoop(A_POSITIONMID, 82);
buttons[1].AddPositionLoop(B_POSITIONMID, 84);
buttons[1].AddPositionLoop(D_POSITIONLONG, 86);
buttons[1].AddPositionLoop(C_POSITIONLONG, 88);
buttons[1].AddPositionLoop(A_POSITIONMID, 90);
buttons[1].AddPositionLoop(B_POSITION, 92);
buttons[1].AddRandomPositionLoop (94);
buttons[1].AddRandomPositionLoop (95);
buttons[1].AddRandomPositionLoop (96);
buttons[1].AddRandomPositionLoop (100);
buttons[1].AddRandomPositionLoop (102);
buttons[1].AddRandomPositionLoop (103);
buttons[1].AddRandomPositionLoop (105);
buttons[1].AddRandomPositionLoop (108);
buttons[1].AddRandomPositionLoop (112);
buttons[1].AddRandomPositionLoop (115);
buttons[1].AddPositionLoop (A_POSITION, 117);
buttons[1].AddPositionLoop (A_POSITION, 130);
buttons[1].AddPositionLoop (A_POSITIONLONG, 135);
buttons[1].AddPositionLoop (C_POSITIONLONG, 140);
buttons[1].AddPositionLoop (A_POSITIONLONG, 145);
buttons[1].AddPositionLoop (B_POSITIONLONG, 150);
buttons[1].AddPositionLoop (LINE_POSITION2, 155);
buttons[1].AddPositionLoop (LINE_POSITION2, 160);
buttons[1].AddRandomPositionLoop (162);
buttons[1].AddRandomPositionLoop (164);
buttons[1].AddRandomPositionLoop (168);
buttons[1].AddRandomPositionLoop (170);
buttons[1].AddRandomPositionLoop (171);
buttons[1].AddRandomPositionLoop (172);
buttons[1].AddRandomPositionLoop (173);
buttons[1].AddRandomPositionLoop (174);
buttons[1].AddRandomPositionLoop (175);
buttons[1].AddRandomPositionLoop (176);
buttons[1].AddRandomPositionLoop (177);
buttons[1].AddPositionLoop (A_POSITION, 179);
buttons[1].InitAlphaTimes (0);

buttons[2] = new TimingButton (this, TimingButton.ButtonType_ButtonC);

buttons[2].Position = C_POSITION;

// 94 entries.
buttons[2].InitLoopTimes (94);

buttons[2].AddLoopTime (10, OFF);

buttons[2].AddLoopTime (15, BEAT_2);

buttons[2].AddLoopTime (16, OFF);

buttons[2].AddLoopTime (17, BEAT_2);

buttons[2].AddLoopTime (18, OFF);

buttons[2].AddLoopTime (19, BEAT_1);

buttons[2].AddLoopTime (20, BEAT_2);

buttons[2].AddLoopTime (21, BEAT_2);

buttons[2].AddLoopTime (22, OFF);

buttons[2].AddLoopTime (23, OFF);

buttons[2].AddLoopTime (29, BEAT_2);

buttons[2].AddLoopTime (32, OFF);

buttons[2].AddLoopTime (35, BEAT_2);

buttons[2].AddLoopTime (36, OFF);

buttons[2].AddLoopTime (37, BEAT_2);

buttons[2].AddLoopTime (38, OFF);

buttons[2].AddLoopTime (39, BEAT_1);

buttons[2].AddLoopTime (40, BEAT_2);

buttons[2].AddLoopTime (48, OFF);

buttons[2].AddLoopTime (53, OFF);

buttons[2].AddLoopTime (59, BEAT_2);

buttons[2].AddLoopTime (62, OFF);

buttons[2].AddLoopTime (65, BEAT_2);

buttons[2].AddLoopTime (66, OFF);

buttons[2].AddLoopTime (67, BEAT_2);

buttons[2].AddLoopTime (68, OFF);

buttons[2].AddLoopTime (69, BEAT_1);

buttons[2].AddLoopTime (70, BEAT_2);

buttons[2].AddLoopTime (71, OFF);

buttons[2].AddLoopTime (72, BEAT_1);

buttons[2].AddLoopTime (74, OFF);

buttons[2].AddLoopTime (77, BEAT_1);

buttons[2].AddLoopTime (79, OFF);

buttons[2].AddLoopTime (82, BEAT_1);

buttons[2].AddLoopTime (83, OFF);

buttons[2].AddLoopTime (84, BEAT_1);

buttons[2].AddLoopTime (85, OFF);

buttons[2].AddLoopTime (86, BEAT_2);

buttons[2].AddLoopTime (87, OFF);

buttons[2].AddLoopTime (88, BEAT_2);

buttons[2].AddLoopTime (89, OFF);

buttons[2].AddLoopTime (90, BEAT_1);

buttons[2].AddLoopTime (91, OFF);

buttons[2].AddLoopTime (92, BEAT_1);

buttons[2].AddLoopTime (94, OFF);

buttons[2].AddLoopTime (97, BEAT_1);

buttons[2].AddLoopTime (99, OFF);

buttons[2].AddLoopTime (102, BEAT_1);

buttons[2].AddLoopTime (103, OFF);

buttons[2].AddLoopTime (104, BEAT_1);

buttons[2].AddLoopTime (105, OFF);

buttons[2].AddLoopTime (106, BEAT_2);

buttons[2].AddLoopTime (107, OFF);

buttons[2].AddLoopTime (108, BEAT_2);

buttons[2].AddLoopTime (109, OFF);

buttons[2].AddLoopTime (110, BEAT_1);

buttons[2].AddLoopTime (111, OFF);

buttons[2].AddLoopTime (112, BEAT_1);

buttons[2].AddLoopTime (114, OFF);

buttons[2].AddLoopTime (117, BEAT_1);

buttons[2].AddLoopTime (119, OFF);

buttons[2].AddLoopTime (121, OFF);

buttons[2].AddLoopTime (124, BEAT_1);

buttons[2].AddLoopTime (125, OFF);

buttons[2].AddLoopTime (126, BEAT_1);

buttons[2].AddLoopTime (127, OFF);

buttons[2].AddLoopTime (128, BEAT_1);

buttons[2].AddLoopTime (130, OFF);

buttons[2].AddLoopTime (132, BEAT_1);

buttons[2].AddLoopTime (134, OFF);

buttons[2].AddLoopTime (138, BEAT_1);

buttons[2].AddLoopTime (140, OFF);

buttons[2].AddLoopTime (141, OFF);

buttons[2].AddLoopTime (144, BEAT_1);

buttons[2].AddLoopTime (145, OFF);

buttons[2].AddLoopTime (146, BEAT_1);

buttons[2].AddLoopTime (147, OFF);

buttons[2].AddLoopTime (148, BEAT_1);

buttons[2].AddLoopTime (150, OFF);

buttons[2].AddLoopTime (152, BEAT_1);

buttons[2].AddLoopTime (154, OFF);

buttons[2].AddLoopTime (158, BEAT_1);

buttons[2].AddLoopTime (160, OFF);

buttons[2].AddLoopTime (161, OFF);

buttons[2].AddLoopTime (164, BEAT_1);

buttons[2].AddLoopTime (165, OFF);

buttons[2].AddLoopTime (166, BEAT_1);

buttons[2].AddLoopTime (167, OFF);

buttons[2].AddLoopTime (168, BEAT_1);

buttons[2].AddLoopTime (170, OFF);

buttons[2].AddLoopTime (172, BEAT_1);

buttons[2].AddLoopTime (174, OFF);

buttons[2].AddLoopTime (177, BEAT_1);

buttons[2].AddLoopTime (184, OFF);

// 31 entries; every beat in this second table is BEAT_2.
buttons[2].InitSecondLoopTimes (31);

buttons[2].AddSecondLoopTime (0, OFF);
    buttons[2].AddSecondLoopTime (121, BEAT_2);
    buttons[2].AddSecondLoopTime (126, OFF);
    buttons[2].AddSecondLoopTime (128, BEAT_2);
    buttons[2].AddSecondLoopTime (129, OFF);
    buttons[2].AddSecondLoopTime (130, BEAT_2);
    buttons[2].AddSecondLoopTime (132, OFF);
    buttons[2].AddSecondLoopTime (133, BEAT_2);
    buttons[2].AddSecondLoopTime (137, OFF);
    buttons[2].AddSecondLoopTime (138, BEAT_2);
    buttons[2].AddSecondLoopTime (139, OFF);
    buttons[2].AddSecondLoopTime (140, BEAT_2);
    buttons[2].AddSecondLoopTime (141, BEAT_2);
    buttons[2].AddSecondLoopTime (146, OFF);
    buttons[2].AddSecondLoopTime (148, BEAT_2);
    buttons[2].AddSecondLoopTime (149, OFF);
    buttons[2].AddSecondLoopTime (150, BEAT_2);
    buttons[2].AddSecondLoopTime (152, OFF);
    buttons[2].AddSecondLoopTime (153, BEAT_2);
    buttons[2].AddSecondLoopTime (157, OFF);
    buttons[2].AddSecondLoopTime (158, BEAT_2);
    buttons[2].AddSecondLoopTime (159, OFF);
    buttons[2].AddSecondLoopTime (160, BEAT_2);
    buttons[2].AddSecondLoopTime (161, BEAT_2);
    buttons[2].AddSecondLoopTime (166, OFF);
    buttons[2].AddSecondLoopTime (168, BEAT_2);
    buttons[2].AddSecondLoopTime (169, OFF);
    buttons[2].AddSecondLoopTime (170, BEAT_2);
    buttons[2].AddSecondLoopTime (172, OFF);
    buttons[2].AddSecondLoopTime (173, BEAT_2);
    buttons[2].AddSecondLoopTime (177, OFF);

// 54 entries, one more than the other buttons, because the late random run here has 12 entries
// (163 to 177) against their 11.
buttons[2].InitPositionTimes(54);

buttons[2].AddPositionLoop(C_POSITION, 0); 
buttons[2].AddPositionLoop(C_POSITION, 24);
buttons[2].AddPositionLoop(A_POSITION, 28);
buttons[2].AddPositionLoop(B_POSITION, 32);
buttons[2].AddPositionLoop(D_POSITION, 36);
buttons[2].AddPositionLoop(C_POSITION, 40);
buttons[2].AddPositionLoop(C_POSITION, 44);
buttons[2].AddPositionLoop(B_POSITION, 47);
buttons[2].AddPositionLoop(B_POSITION, 56);
buttons[2].AddPositionLoop(D_POSITION, 59);
buttons[2].AddPositionLoop(C_POSITION, 62);
buttons[2].AddPositionLoop(A_POSITION, 65);
buttons[2].AddPositionLoop(B_POSITION, 68);
buttons[2].AddPositionLoop(D_POSITION, 71);
buttons[2].AddPositionLoop(C_POSITION, 74);
buttons[2].AddPositionLoop(C_POSITION, 76);
buttons[2].AddPositionLoop(A_POSITIONMID, 79);
buttons[2].AddPositionLoop(B_POSITIONMID, 82);
buttons[2].AddPositionLoop(D_POSITIONMID, 84);
buttons[2].AddPositionLoop(C_POSITIONLONG, 86);
buttons[2].AddPositionLoop(A_POSITIONLONG, 88);
buttons[2].AddPositionLoop(B_POSITIONMID, 90);
buttons[2].AddPositionLoop(D_POSITION, 92);
buttons[2].AddRandomPositionLoop (94);
buttons[2].AddRandomPositionLoop (96);
buttons[2].AddRandomPositionLoop (97);
buttons[2].AddRandomPositionLoop (101);
buttons[2].AddRandomPositionLoop (103);
buttons[2].AddRandomPositionLoop (106);
buttons[2].AddRandomPositionLoop (109);
buttons[2].AddRandomPositionLoop (111);
buttons[2].AddRandomPositionLoop (112);
buttons[2].AddRandomPositionLoop (113);
buttons[2].AddPositionLoop (C_POSITION, 117);
buttons[2].AddPositionLoop (C_POSITION, 130);
buttons[2].AddPositionLoop (C_POSITIONLONG, 135);
buttons[2].AddPositionLoop (D_POSITIONLONG, 140);
buttons[2].AddPositionLoop (C_POSITIONLONG, 145);
buttons[2].AddPositionLoop (A_POSITIONLONG, 150);
buttons[2].AddPositionLoop (LINE_POSITION3, 155);
buttons[2].AddPositionLoop (LINE_POSITION3, 160);
buttons[2].AddRandomPositionLoop (163);
buttons[2].AddRandomPositionLoop (164);
buttons[2].AddRandomPositionLoop (166);
buttons[2].AddRandomPositionLoop (167);
buttons[2].AddRandomPositionLoop (170);
buttons[2].AddRandomPositionLoop (171);
buttons[2].AddRandomPositionLoop (172);
buttons[2].AddRandomPositionLoop (173);
buttons[2].AddRandomPositionLoop (174);
buttons[2].AddRandomPositionLoop (175);
buttons[2].AddRandomPositionLoop (176);
buttons[2].AddRandomPositionLoop (177);
buttons[2].AddPositionLoop (C_POSITION, 179);
buttons[2].InitAlphaTimes (0);

buttons[3] = new TimingButton (this, TimingButton.ButtonType_ButtonD);

buttons[3].Position = D_POSITION;

// 91 entries.
buttons[3].InitLoopTimes (91);

buttons[3].AddLoopTime (10, OFF);

buttons[3].AddLoopTime (16, BEAT_1);

buttons[3].AddLoopTime (17, OFF);

buttons[3].AddLoopTime (18, BEAT_1);

buttons[3].AddLoopTime (19, BEAT_2);

buttons[3].AddLoopTime (20, OFF);

buttons[3].AddLoopTime (22, BEAT_2);

buttons[3].AddLoopTime (25, OFF);

buttons[3].AddLoopTime (32, BEAT_2);

buttons[3].AddLoopTime (35, OFF);

buttons[3].AddLoopTime (36, BEAT_1);

buttons[3].AddLoopTime (37, OFF);

buttons[3].AddLoopTime (38, BEAT_1);

buttons[3].AddLoopTime (39, BEAT_2);

buttons[3].AddLoopTime (40, OFF);

buttons[3].AddLoopTime (48, BEAT_2);

buttons[3].AddLoopTime (55, OFF);

buttons[3].AddLoopTime (62, BEAT_2);

buttons[3].AddLoopTime (65, OFF);

buttons[3].AddLoopTime (66, BEAT_1);

buttons[3].AddLoopTime (67, OFF);

buttons[3].AddLoopTime (68, BEAT_1);

buttons[3].AddLoopTime (69, BEAT_2);

buttons[3].AddLoopTime (70, OFF);

buttons[3].AddLoopTime (71, BEAT_1);

buttons[3].AddLoopTime (72, OFF);

buttons[3].AddLoopTime (74, BEAT_2);

buttons[3].AddLoopTime (81, OFF);

buttons[3].AddLoopTime (82, BEAT_2);

buttons[3].AddLoopTime (83, OFF);

buttons[3].AddLoopTime (84, BEAT_2);

buttons[3].AddLoopTime (85, OFF);

buttons[3].AddLoopTime (87, BEAT_1);

buttons[3].AddLoopTime (88, OFF);

buttons[3].AddLoopTime (89, BEAT_2);

buttons[3].AddLoopTime (90, OFF);

buttons[3].AddLoopTime (91, BEAT_1);

buttons[3].AddLoopTime (92, OFF);

buttons[3].AddLoopTime (94, BEAT_2);

buttons[3].AddLoopTime (101, OFF);

buttons[3].AddLoopTime (102, BEAT_2);

buttons[3].AddLoopTime (103, OFF);

buttons[3].AddLoopTime (104, BEAT_2);

buttons[3].AddLoopTime (105, OFF);

buttons[3].AddLoopTime (107, BEAT_1);

buttons[3].AddLoopTime (108, OFF);

buttons[3].AddLoopTime (109, BEAT_2);

buttons[3].AddLoopTime (110, OFF);

buttons[3].AddLoopTime (111, BEAT_1);

buttons[3].AddLoopTime (112, OFF);

buttons[3].AddLoopTime (114, BEAT_2);

buttons[3].AddLoopTime (121, BEAT_2);

buttons[3].AddLoopTime (123, OFF);

buttons[3].AddLoopTime (124, BEAT_2);

buttons[3].AddLoopTime (125, BEAT_1);

buttons[3].AddLoopTime (126, BEAT_2);

buttons[3].AddLoopTime (127, BEAT_1);

buttons[3].AddLoopTime (129, BEAT_2);

buttons[3].AddLoopTime (131, BEAT_1);

buttons[3].AddLoopTime (132, BEAT_2);

buttons[3].AddLoopTime (134, OFF);

buttons[3].AddLoopTime (135, BEAT_1);

buttons[3].AddLoopTime (137, BEAT_2);

buttons[3].AddLoopTime (138, BEAT_1);

buttons[3].AddLoopTime (140, BEAT_2);

buttons[3].AddLoopTime (141, BEAT_2);

buttons[3].AddLoopTime (143, OFF);

buttons[3].AddLoopTime (144, BEAT_2);

buttons[3].AddLoopTime (145, BEAT_1);

buttons[3].AddLoopTime (146, BEAT_2);

buttons[3].AddLoopTime (147, BEAT_1);

buttons[3].AddLoopTime (149, BEAT_2);

buttons[3].AddLoopTime (151, BEAT_1);

buttons[3].AddLoopTime (152, BEAT_2);

buttons[3].AddLoopTime (154, OFF);

buttons[3].AddLoopTime (155, BEAT_1);

buttons[3].AddLoopTime (157, BEAT_2);

buttons[3].AddLoopTime (158, BEAT_1);

buttons[3].AddLoopTime (160, BEAT_2);

buttons[3].AddLoopTime (161, BEAT_1);

buttons[3].AddLoopTime (164, OFF);

buttons[3].AddLoopTime (165, BEAT_2);

buttons[3].AddLoopTime (170, BEAT_1);

buttons[3].AddLoopTime (171, OFF);

buttons[3].AddLoopTime (172, BEAT_2);

buttons[3].AddLoopTime (173, OFF);

buttons[3].AddLoopTime (174, BEAT_1);

buttons[3].AddLoopTime (175, BEAT_2);

buttons[3].AddLoopTime (176, OFF);

buttons[3].AddLoopTime (177, BEAT_1);

buttons[3].AddLoopTime (184, OFF);

buttons[3].InitPositionTimes (53);

buttons[3].AddPositionLoop(D_POSITION, 0);
buttons[3].AddPositionLoop(D_POSITION, 24);
buttons[3].AddPositionLoop(C_POSITION, 28);
buttons[3].AddPositionLoop(A_POSITION, 32);
buttons[3].AddPositionLoop(B_POSITION, 36);
buttons[3].AddPositionLoop(D_POSITION, 40);
buttons[3].AddPositionLoop(D_POSITION, 48);
buttons[3].AddPositionLoop(A_POSITION, 51);
buttons[3].AddPositionLoop(A_POSITION, 56);
buttons[3].AddPositionLoop(C_POSITION, 59);
buttons[3].AddPositionLoop(A_POSITION, 62);
buttons[3].AddPositionLoop(B_POSITION, 65);
buttons[3].AddPositionLoop(D_POSITION, 68);
buttons[3].AddPositionLoop(C_POSITION, 71);
buttons[3].AddPositionLoop(A_POSITION, 74);
buttons[3].AddPositionLoop(A_POSITION, 76);
buttons[3].AddPositionLoop(B_POSITIONLONG, 79);
buttons[3].AddPositionLoop(D_POSITIONMID, 82);
buttons[3].AddPositionLoop(C_POSITIONMID, 84);
buttons[3].AddPositionLoop(A_POSITIONLONG, 86);
buttons[3].AddPositionLoop(B_POSITIONLONG, 88);
buttons[3].AddPositionLoop(D_POSITIONMID, 90);
buttons[3].AddPositionLoop(C_POSITION, 92);
buttons[3].AddRandomPositionLoop (94);
buttons[3].AddRandomPositionLoop (95);
buttons[3].AddRandomPositionLoop (99);
buttons[3].AddRandomPositionLoop (102);
buttons[3].AddRandomPositionLoop (103);
buttons[3].AddRandomPositionLoop (105);
buttons[3].AddRandomPositionLoop (109);
buttons[3].AddRandomPositionLoop (113);
buttons[3].AddRandomPositionLoop (114);
buttons[3].AddRandomPositionLoop (116);
buttons[3].AddPositionLoop(D_POSITION, 117);
buttons[3].AddPositionLoop(D_POSITION, 130);
buttons[3].AddPositionLoop(D_POSITIONLONG, 135);
buttons[3].AddPositionLoop(B_POSITIONLONG, 140);
buttons[3].AddPositionLoop(D_POSITIONLONG, 145);
buttons[3].AddPositionLoop(C_POSITIONLONG, 150);
buttons[3].AddPositionLoop(LINE_POSITION4, 155);
buttons[3].AddPositionLoop(LINE_POSITION4, 160);
buttons[3].AddRandomPositionLoop (163);
buttons[3].AddRandomPositionLoop (165);
buttons[3].AddRandomPositionLoop (167);
buttons[3].AddRandomPositionLoop (170);
buttons[3].AddRandomPositionLoop (171);
buttons[3].AddRandomPositionLoop (172);
buttons[3].AddRandomPositionLoop (173);
buttons[3].AddRandomPositionLoop (174);
buttons[3].AddRandomPositionLoop (175);
buttons[3].AddRandomPositionLoop (176);
buttons[3].AddRandomPositionLoop (177);
buttons[3].AddPositionLoop(D_POSITION, 179);
buttons[3].InitAlphaTimes (0);
    }

    /// <summary>
    /// Builds the controls for a fresh run. Controls added here are fetched back by name into
    /// fields. The light, eyelids and black screen are only created here; the Add and Remove pairs
    /// below insert them when a phase needs them. ResizeStaticControls reads pressButtons without
    /// null checks, so it must run after they are assigned.
    /// </summary>
    public void AddStartControls()
    {
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Lights_Background"));
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Lights_Overlay"));
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("SideBar_Left"));
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("SideBar_Right"));
        theLight = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Tunnel_Light");

        bottomEyelid = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Bottom_EyeLid");
        topEyelid = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Top_EyeLid");
        blankBlack = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Blank_Black");
        
        // Reset because the newly created light, eyelid and black controls are not in UISystem
        // yet; RequestNewGame calls RemoveAllControls just before this method.
        bBlackAdded = false;
        bEyelidsAdded = false;
        bTheLightAdded = false;
        
        lightsImage = (UIControl_TextureRegion)UISystem.GetControlByName("Lights_Background");
        lightsOverlay = (UIControl_TextureRegion)UISystem.GetControlByName("Lights_Overlay");
        sideBarLeft = (UIControl_TextureRegion)UISystem.GetControlByName("SideBar_Left");
        sideBarRight = (UIControl_TextureRegion)UISystem.GetControlByName("SideBar_Right");
        
        fadeOverlay = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Fade_Overlay");
        UISystem.AddControl(fadeOverlay);
        
        // Press controls are fetched in the order B, A, C, D to match buttons.
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_B_Press"));
        pressButtons[0] = (UIControl_Button)UISystem.GetControlByName("Button_B_Press");
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_A_Press"));
        pressButtons[1] = (UIControl_Button)UISystem.GetControlByName("Button_A_Press");
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_C_Press"));
        pressButtons[2] = (UIControl_Button)UISystem.GetControlByName("Button_C_Press");
        UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_D_Press"));
        pressButtons[3] = (UIControl_Button)UISystem.GetControlByName("Button_D_Press");

        ResizeStaticControls();
        UpdateControls();
    }

     public void AddLightControl()
    {
        // This guard means the per-frame call from UpdateLightPos adds the control only once.
        if (bTheLightAdded) return;
        UISystem.AddControl(theLight);
        bTheLightAdded = true;
    }

    public void RemoveLightControl()
    {
        if (!bTheLightAdded) return;
        UISystem.RemoveControl(theLight);
        bTheLightAdded = false;
    }
    
    public void AddBlackControl()
    {
        if (bBlackAdded) return;
        UISystem.AddControl(blankBlack);
        // Resized on each add so that it covers the screen at its current size.
        if (blankBlack != null)
            	blankBlack.SetDimensions (new Rect (0, 0, Screen.width, Screen.height));
        bBlackAdded = true;
    }
    
    public void RemoveBlackControl()
    {
        if (!bBlackAdded) return;
        UISystem.RemoveControl(blankBlack);
        bBlackAdded = false;
    }
    
    public void AddEyelidControls()
    {
        if (bEyelidsAdded) return;
        UISystem.AddControl(topEyelid);
        UISystem.AddControl(bottomEyelid);
        bEyelidsAdded = true;
    }
    
    public void RemoveEyelidControls()
    {
        if (!bEyelidsAdded) return;
        UISystem.RemoveControl(topEyelid);
        UISystem.RemoveControl(bottomEyelid);
        bEyelidsAdded = false;
    }

    /// <summary>
    /// Prepares a new run; the run itself starts about a second later, when Update's countdown
    /// reaches NewGame. Tick crosses are removed through their own RemoveControl before
    /// RemoveAllControls clears the rest, and then fresh controls are built. Setting fadeInLevel to
    /// 0 starts the screen fully covered.
    /// </summary>
    public void RequestNewGame()
    {
        for (int a = 0; a < NUM_BUTTONS; a++)
        {
            buttons[a].Reset();
        }
        
        newGameTimer = 1f;
        goTimer = 0f;

        RemoveAllTickCross();
        
        tickIdx = 0;

        lifeRemaining = MAX_LIFE;

        UISystem.RemoveAllControls();
        AddStartControls();

        MusicPlayer.Stop ();

        fadeInLevel = 0f;
        fadeOutLevel = LEVEL_FADE_INACTIVE;
    }

    /// <summary>
    /// Starts the clock and resets the per-run scores. Resetting lastAnalytic makes the 30-second
    /// events log again. lightPos starts at full life, so the light begins at its smallest size.
    /// </summary>
    public void NewGame()
    {
        goTimer = 0f;
        lastAnalytic = 0;

        SoundManager.The().ClearBackGround ();
        SoundManager.The().PlayBackground (0, -1f, 0f, false);

        // Set below -10 so that Update's countdown branch stops running.
        newGameTimer = -100f;
        lifeRemaining = MAX_LIFE;
        lightPos = lifeRemaining;
        
        retryPopup = null;
        
        zenScore = 0F;
        numZenScores = 0;

        bTrialKilled = false;
        goStartTime = Time.realtimeSinceStartup;
        
        // Each unit of SKIP_LOOP starts the clock 2 seconds later into the run. For example,
        // SKIP_LOOP 38 gives a goTimer of about 76 on the first frame, which is the start of the
        // light phase.
        if (game.SKIP_LOOP > 0)
            goStartTime -= 2.0f * game.SKIP_LOOP;
    }

    /// <summary>
    /// Losing focus during a run ends it at once. goTimer comes from Time.realtimeSinceStartup,
    /// which keeps counting while the app is away, so a resumed run would jump ahead.
    /// </summary>
    public override void OnApplicationFocus(bool gain)
    {
        if (!gain && retryPopup == null)
        {
            Dead();
        }
    }

    /// <summary>
    /// Same rule for a pause. The popup check stops a run that has already ended from calling Dead
    /// again.
    /// </summary>
    public override void OnApplicationPause(bool start)
    {
        if (start && retryPopup == null)
        {
            Dead();
        }
    }

    /// <summary>
    /// Ends the run as a loss. The score is goTimer in hundredths of a second (83.456 s gives
    /// 8345), formatted by game.ScoreToString. All controls are dropped, and fadeOutLevel goes back
    /// to idle so Update stops counting it down. The popup mode is 2 after a trial cut-off and 1
    /// otherwise.
    /// </summary>
    public void Dead()
    {
        Analytics.LogEvent("Died");
        
        string scoreString = game.ScoreToString((int)(goTimer * 100f));
        fadeOutLevel = LEVEL_FADE_INACTIVE;
        
        UISystem.RemoveAllControls();
        if (bTrialKilled)
        {
            retryPopup = new RetryPopup(scoreString, 2);
        }
        else
        {
            retryPopup = new RetryPopup(scoreString, 1);
        }
        SoundManager.The().ChangeVolume (0f, 0.2f);
    }

    /// <summary>
    /// Ends a run that has passed TIME_GAME_COMPLETE, using popup mode 0 and a percentage score.
    /// zenPerc is 100 times the average zen per click, with misses counted as zero zen. With no
    /// clicks it stays 0 and shows as 0.00 %.
    /// </summary>
    public void Survived()
    {
        Analytics.LogEvent("Survived");

        string scoreString;
        
        float zenPerc = 0f;
        if (numZenScores > 0)
        {
            zenPerc = 100f * zenScore / numZenScores;
        }

        float zenFinal = zenPerc * 100f;

        // The whole and hundredths parts are built by hand, e.g. 75.42 gives tens 75 and units 42.
        // Units print with two digits, so 75.05 shows as "75.05".
        int tens = (int)zenPerc;
        
        // The value is truncated, not rounded: a zenPerc of 75.416 gives a zenFinal of 7541.6, so
        // units is 7541 - 7500 = 41.
        int units = (int)zenFinal;
        units -= tens * 100;
        
        scoreString = "         " + tens + "." + units.ToString("00") + " %";
        
        fadeOutLevel = LEVEL_FADE_INACTIVE;
        
        UISystem.RemoveAllControls();
        // The rest of the current Update frame still runs after this call; from the next frame on,
        // only the popup is updated.
        retryPopup = new RetryPopup(scoreString, 0);
        MusicPlayer.Stop ();
    }

    /// <summary>
    /// Removes the marker's control first, then unlinks the marker. If it is the head, the head
    /// moves to its Next. Otherwise the loop finds the node whose Next is this marker and bypasses
    /// it. Clearing but.Next detaches it fully. In a non-empty list that lacks the marker, the
    /// control is still removed but the list is left unchanged.
    /// </summary>
    public void RemoveTickCross(TickCross but)
    {
        but.RemoveControl();

        if (tickCrossList == but)
        {
            tickCrossList = but.Next;
            but.Next = null;
        }
        else
        {
            TickCross last = tickCrossList;
            while (last.Next != null)
            {
                if (last.Next == but)
                {
                    last.Next = but.Next;
                    but.Next = null;
                    break;
                }
                
                last = last.Next;
            }
        }
    }
    
    /// <summary>
    /// next is read before the call because RemoveTickCross sets the removed node's Next to null,
    /// which would otherwise end the loop after one node.
    /// </summary>
    public void RemoveAllTickCross()
    {
        TickCross next;
        
        TickCross ptr = tickCrossList;
        while (ptr != null)
        {
            next = ptr.Next;
            RemoveTickCross(ptr);
            ptr = next;
        }
    }

    /// <summary>
    /// Appends at the tail by walking the whole list, so markers stay in creation order. The
    /// control is added before the marker is linked.
    /// </summary>
    public void AddTickCross(TickCross but)
    {
        but.AddControl();

        if (tickCrossList == null)
        {
            tickCrossList = but;
        }
        else
        {
            TickCross last = tickCrossList;
            while (last.Next != null)
            {
                last = last.Next;
            }
            
            last.Next = but;
        }
    }

    /// <summary>
    /// Returns early until AddStartControls has filled pressButtons. Each press control that
    /// reports a single press this frame calls Clicked on the button at the same index.
    /// </summary>
    public void CheckButtonPresses()
    {
        if (pressButtons[0] == null) return;
        
        for (int but = 0; but < NUM_BUTTONS; but++)
        {
            if(pressButtons[but].IsPressedOnce())
            {
				buttons[but].Clicked(false);
            }
        }
    }

    /// <summary>
    /// Turns a click result into a life change and a marker. A non-negative score counts as a hit:
    /// it is scaled by 0.1 and its zen is added. A miss is scaled by 0.1 under SLOW_DIE or CHEAT,
    /// by 10 under FAST_DIE and by 0.5 otherwise. So a score of -2 costs 1 life normally and 20
    /// under FAST_DIE.
    /// </summary>
    public override void TimingButtonClicked(TimingButton but, int button, Messenger clicker, float score, float zen, bool auto)
    {
	    bool positive = false;
		
	    if (score >= 0)
	    {
	        positive = true;

            score *= 0.1f;
            
            zenScore += zen;
	    }
        else if (game.SLOW_DIE || game.The.CHEAT)
        {
            score *= 0.1f;
        }
        else if (game.FAST_DIE)
        {
            score *= 10f;
        } 
        else 
        {
            score *= 0.5f;
        }
			
	    // Counted for hits and misses alike, which is why a miss lowers the zen average in
	    // Survived.
	    numZenScores++;
		
	    lifeRemaining += score;
	    if (lifeRemaining > MAX_LIFE)
	    lifeRemaining = MAX_LIFE;
		
	    // With CANT_DIE or CHEAT, life is held at 0.1 or more, which is above CheckHospitalDeath's
	    // 0.01 threshold.
	    if (game.CANT_DIE || game.The.CHEAT)
	    {
	        if (lifeRemaining < 0.1f)
	            lifeRemaining = 0.1f;
	    }
	    
		// The marker's second point is four times as far from the centre (0.5, 0.5) as the button.
		// B_POSITION (0.375, 0.625) gives (0, 1), and B_POSITIONLONG gives (-1, 2).
		UnityEngine.Vector2 center = new UnityEngine.Vector2(0.5f, 0.5f);
		UnityEngine.Vector2 delta = but.Position - center;
		
		delta = center + 4f * delta;
		
		AddTickCross(new TickCross(positive, but.Position, delta, 3.0f, goTimer, tickIdx++));
	}

    /// <summary>
    /// Shows the central light only from TIME_LIGHT_START to TIME_EYEOPEN_START and moves lightPos
    /// toward lifeRemaining by at most 0.5 per second. After TIME_LIGHT_RETREAT_START it heads back
    /// to MAX_LIFE. In this phase, death is triggered here rather than in CheckHospitalDeath. A
    /// drop from 5 to 1 life therefore takes the light 8 seconds to follow.
    /// </summary>
    public void UpdateLightPos(float elapsed)
    {
        if (goTimer < TIME_LIGHT_START || goTimer > TIME_EYEOPEN_START)
        {
            RemoveLightControl();
            return;
        }
        
        AddLightControl();
        
        float targetPos = lifeRemaining;
        if (goTimer > TIME_LIGHT_RETREAT_START)
        {
            targetPos = MAX_LIFE;
        }

        float diff = targetPos - lightPos;
        // The step is capped at 0.5 times elapsed; for example, an elapsed of 0.02 allows a step
        // of 0.01 either way.
        float move = 0.5f * elapsed;
        if (diff < -move)
        {
            diff = -move;
        }
        if (diff > move)
        {
            diff = move;
        }

        lightPos += diff;

        // Once lightPos would fall below 0.1, the fade-out starts and lightPos is held at 0.1.
        if (lightPos < MUSIC_DELAY)
        {
            if (fadeOutLevel > LEVEL_CHECK_FADE)
                fadeOutLevel = 1f;
            
            lightPos = MUSIC_DELAY;
        }

        // Size is 1.5 times the screen height divided by lightPos squared, with the square floored
        // at 0.1. lightPos 5 gives 0.06 of the height, 1 gives 1.5 and the floor gives 15, so the
        // light grows as life falls.
        float scaleDown = lightPos;
        scaleDown *= scaleDown;
        
        if (scaleDown < MUSIC_DELAY)
        {
            scaleDown = MUSIC_DELAY;
        }
        
        
        float scale = 1.5f / scaleDown;

        float scaledSize = Screen.height * scale;

        int size = (int)scaledSize;
        
        
        // Square centred on the screen; integer division keeps the coordinates in whole pixels.
        Rect dim = new Rect(Screen.width / 2 - size / 2, Screen.height / 2 - size / 2, size, size);
        if (theLight != null)
            theLight.SetDimensions(dim);
    }

    public override void OnScreenResChanged()
    {
        ResizeStaticControls();
        base.OnScreenResChanged();
    }

    /// <summary>
    /// Places the four press controls as squares, one bar width on a side, inside the side bars, a
    /// third of the remaining height in from the top and bottom. At 1280 by 720: side is 192 and
    /// height is (720 - 384) / 3 = 112. Controls 1 and 2 sit at y 112, controls 0 and 3 at y 416,
    /// the left ones at x 0 and the right ones at x 1088.
    /// </summary>
    private void ResizeStaticControls()
    {
        if (sideBarLeft != null)
            sideBarLeft.SetDimensions(new Rect(0, 0, MidScreenLeft(), Screen.height));
        if (sideBarRight != null)
            sideBarRight.SetDimensions(new Rect(MidScreenLeft() + MidScreenWidth(), 0, MidScreenLeft(), Screen.height));
            
        float side = MidScreenLeft();

        float height = Screen.height - 2f * side;
        height /= 3;
        // If the two squares are taller than the screen together, the spacing clamps to 0 and the
        // controls touch the top and bottom edges.
        if (height < 0)
            height = 0;
        
        pressButtons[0].SetDimensions(new Rect(0, Screen.height - (height + side), side, side));
        pressButtons[1].SetDimensions(new Rect(0, height, side, side));
        // MidScreenWidth plus side is the left edge of the right bar.
        pressButtons[2].SetDimensions(new Rect(MidScreenWidth() + side, height, side, side));
        pressButtons[3].SetDimensions(new Rect(MidScreenWidth() + side, Screen.height - (height + side), side, side));

        
        if (lightsImage != null)
        lightsImage.SetDimensions(new Rect(0, 0, Screen.width, Screen.height));
        if (lightsOverlay != null)
            lightsOverlay.SetDimensions(new Rect(0, 0, Screen.width, Screen.height));
        if (blankBlack != null)
            blankBlack.SetDimensions(new Rect(0, 0, Screen.width, Screen.height));
    }

    public void UpdateMovingControls()
    {
        
    }

    /// <summary>
    /// Called at the end of Update on every path except the one that calls Dead, and once from
    /// AddStartControls.
    /// </summary>
    public void UpdateControls()
    {
        UpdateHospitalLights();
        UpdateFadeOverlay();
    }

    /// <summary>
    /// Highest 30-second bucket logged so far in this run; NewGame resets it.
    /// </summary>
    int lastAnalytic = 0;

    /// <summary>
    /// The light image is shown before TIME_EYECLOSE_END and after TIME_EYEOPEN_START, and removed
    /// in between, while the black control is shown. A null lightsImage serves as the flag for both
    /// controls, which are created and removed together. The overlay's alpha rises as life falls,
    /// and the background drifts by shifting its UV window.
    /// </summary>
    private void UpdateHospitalLights()
    {
        if (goTimer < TIME_EYECLOSE_END || goTimer > TIME_EYEOPEN_START)
        {
            if (lightsImage == null)
            {
                lightsImage = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Lights_Background");
                UISystem.AddControl(lightsImage);
                lightsOverlay = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Lights_Overlay");
                UISystem.AddControl(lightsOverlay);
                
                lightsImage.SetDimensions(new Rect(0, 0, Screen.width, Screen.height));
                lightsOverlay.SetDimensions(new Rect(0, 0, Screen.width, Screen.height));
            }
        }
        else
        {
            if (lightsImage != null)
            {
                UISystem.RemoveControl(lightsImage);
                lightsImage = null;

                UISystem.RemoveControl(lightsOverlay);
                lightsOverlay = null;
            }
            return;
        }
        
        float overlay = (MAX_LIFE - lifeRemaining) / MAX_LIFE;
        if (overlay < 0) overlay = 0;
        if (overlay > 1) overlay = 1;

        lightsOverlay.SetColour(new Color(1, 1, 1, overlay));
        
        float lightsTime = goTimer;

        // The two axes move at different rates, and each offset ranges from 0 to 24 (12 times 0 to
        // 2).
        float wobbleX = (float)System.Math.Sin(lightsTime * 0.9f);
        float wobbleY = (float)System.Math.Sin(lightsTime * 1.35f);
        
        float wobbleSize = 12f;
        int wobbleXpos = (int)(wobbleSize * (wobbleX + 1));
        int wobbleYpos = (int)(wobbleSize * (wobbleY + 1));
        
    	float aspect = (float)(Screen.width) / Screen.height;
    
        // UVs are worked out in a 1280 by 720 space and then divided back to the 0 to 1 range. The
        // window is 696 high and as wide as the screen's aspect ratio allows. At 16:9 that width
        // is 1237, leaving (1280 - 24 - 1237) / 2 = 9 on each side, so the largest wobble reaches
        // 1270 of 1280.
        int LIGHT_MAX_HEIGHT = 720 - 2 * (int)wobbleSize;        
        int LIGHT_MAX_WIDTH = (int) (LIGHT_MAX_HEIGHT * aspect);
        
        int width = 1280 - 2*(int)wobbleSize - LIGHT_MAX_WIDTH;
        // Screens wider than about 1256 / 696 (1.8) cap the width at 1256 with no margin, so the
        // window no longer matches the screen's shape.
        if (width < 0)
        {
            LIGHT_MAX_WIDTH = 1280 - 2 * (int)wobbleSize;
            width = 0;
        }
        width /= 2;
        
        lightsImage.SetUVs(new Vector2((width + wobbleXpos) / 1280f, (wobbleYpos) / 720f),
            new Vector2((width + wobbleXpos + LIGHT_MAX_WIDTH) / 1280f, (wobbleYpos + LIGHT_MAX_HEIGHT) / 720f));
    }

    /// <summary>
    /// The overlay alpha is the larger of the fade-in coverage (1 - fadeInLevel) and the fade-out
    /// coverage (1 - fadeOutLevel), each used only while its level is below 1. A fadeInLevel of 0.3
    /// with no fade-out gives 0.7; a fadeOutLevel of 0.25 gives 0.75. The control is created on
    /// demand and removed once the alpha reaches 0.
    /// </summary>
    private void UpdateFadeOverlay()
    {
        float fadeRatio = 0f;
        if (fadeInLevel < 1f)
        {
            fadeRatio = 1f - fadeInLevel;
        }

        if (fadeOutLevel < 1f)
        {
            float outFade = 1f - fadeOutLevel;
            if (outFade > fadeRatio)
                fadeRatio = outFade;
        }
        
        if (fadeRatio > 0f)
        {
            if (fadeOverlay == null)
            {
                fadeOverlay = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Fade_Overlay");
                UISystem.AddControl(fadeOverlay);
            }

            fadeOverlay.SetDimensions(new Rect(0, 0, Screen.width, Screen.height));
            fadeOverlay.SetColour(new Color(1f, 1f, 1f, fadeRatio));
        }
        else
        {
            if (fadeOverlay != null)
            {
                UISystem.RemoveControl(fadeOverlay);
                fadeOverlay = null;
            }
        }
    }
    
    /// <summary>
    /// Called only from Update, and only when retryPopup is set.
    /// </summary>
    public void UpdatePopups(float elapsed)
    {
        retryPopup.Update(elapsed);
    }
    
    /// <summary>
    /// The light phase starts 2 seconds after the eyes finish closing at 74, and the code ends it
    /// at TIME_EYEOPEN_START (254).
    /// </summary>
    public const float TIME_LIGHT_START = 76f;
    
    public const float TIME_LIGHT_END = 254f;
    
    /// <summary>
    /// From 250 the light aims at MAX_LIFE, so in the last 4 seconds before the eyes open it can
    /// shrink by up to 2: from lightPos 1 it reaches 3 by 254.
    /// </summary>
    public const float TIME_LIGHT_RETREAT_START = 250f;


    /// <summary>
    /// Starts the fade once life drops below 0.01. Update calls this only outside the light phase.
    /// The check against LEVEL_CHECK_FADE keeps a fade that is already running from being reset to
    /// 1.
    /// </summary>
    public void CheckHospitalDeath()
    {
        if (lifeRemaining < 0.01f)
        {
            if (fadeOutLevel > LEVEL_CHECK_FADE)
                fadeOutLevel = 1f;
        }
    }

    public override void OnGUI ()
    {
        if (retryPopup != null) retryPopup.OnGUI();
        subPlayer.OnGUI();		
    }

    /// <summary>
    /// Sets the subliminal player's values for the current window, then updates the player. A
    /// finished or trial-killed run, and any time outside the four windows, uses a RandChance of 0.
    /// Those branches leave MinTime and MaxTime at their last values.
    /// </summary>
    public void UpdateSubPlayer (float elapsed)
    {
        if (retryPopup != null || bTrialKilled)
        {
            subPlayer.RandChance = 0f;
            subPlayer.RandTime = 1f;
        }
        else if (goTimer > TIME_SUB1_START && goTimer < TIME_SUB1_END)
        {
            subPlayer.RandChance = 0.5f;
            subPlayer.RandTime = 1f;
            subPlayer.MinTime = 0.25f;
            subPlayer.MaxTime = 0.35f;
        }
        else if (goTimer > TIME_SUB2_START && goTimer < TIME_SUB2_END)
        {
            subPlayer.RandChance = 0.2f;
            subPlayer.RandTime = 0.1f;
            subPlayer.MinTime = 0.05f;
            subPlayer.MaxTime = 0.15f;
        }
        else if (goTimer > TIME_SUB3_START && goTimer < TIME_SUB3_END)
        {
            subPlayer.RandChance = 0.2f;
            subPlayer.RandTime = 0.1f;
            subPlayer.MinTime = 0.03f;
            subPlayer.MaxTime = 0.03f;
        }
        else if (goTimer > TIME_SUB4_START && goTimer < TIME_SUB4_END)
        {
            subPlayer.RandChance = 1f;
            subPlayer.RandTime = 0.5f;
            subPlayer.MinTime = 0.05f;
            subPlayer.MaxTime = 0.05f;
        }
        else
        {
            subPlayer.RandChance = 0f;
            subPlayer.RandTime = 1f;
        }

        subPlayer.Update (elapsed);
    }

    /// <summary>
    /// Each frame, the fade-in advances and the subliminals update, then the first matching state
    /// wins. A finished fade-out calls Dead. A running fade-out counts down. The new-game countdown
    /// runs. Otherwise, the run itself is updated.
    /// </summary>
    public override bool Update(float elapsed)
    {
        if (fadeInLevel < 1f)
        {
            fadeInLevel += elapsed;
        }
        
        UpdateSubPlayer (elapsed);
        
        // Dead resets fadeOutLevel to idle, so this branch fires only once per fade.
        if (fadeOutLevel <= 0f)
        {
            Dead();
            return false;
        }
        
        if (fadeOutLevel < LEVEL_CHECK_FADE)
        {
            fadeOutLevel -= elapsed;
            UpdateControls();
            return false;
        }
        
        // Countdown started by RequestNewGame. On the frame it reaches 0, NewGame runs, and play
        // starts on the next frame.
        if (newGameTimer > -10f)
        {
            newGameTimer -= elapsed;
            if (newGameTimer <= 0)
            {
                NewGame();
            }
            UpdateControls();
            return false;
        }

        if (retryPopup != null)
        {
            UpdatePopups(elapsed);
        }
        else
        {
            // SLOW_DOWN scales both the clock and elapsed: a value of 0.5 with 10 real seconds
            // gives a goTimer of 5.
            goTimer = Time.realtimeSinceStartup - goStartTime;
            if (game.SLOW_DOWN > 0f)
            {
                goTimer *= game.SLOW_DOWN;
                elapsed *= game.SLOW_DOWN;
            }

            // Free builds end the run after the trial time by forcing life to -1; the usual death
            // checks then start the fade.
            if (game.isFree && goTimer > UpsellConfig.GetTrialTime())
            {
                lifeRemaining = -1f;
                bTrialKilled = true;
            }
            
            // Logs one SurvivedSeconds event for each new 30-second bucket: a goTimer of 95 gives
            // bucket 3, with the name ending in _90. If a frame skips past several buckets, only
            // the latest one is logged.
            int bucket = (int)(goTimer / 30f);
            if (bucket > lastAnalytic)
            {
                lastAnalytic = bucket;
                string name = "\u200BSurvivedSeconds_" + (30 * bucket);
                Analytics.LogEvent (name);
            }

            if (goTimer > TIME_GAME_COMPLETE)
            {
                Survived();
            }
            
            // Volume ramps from 0 at 0.1 s to full at 0.6 s; for example, a goTimer of 0.35 gives
            // 0.5.
            float soundScale = 1;
            float rampTime = goTimer - 0.1f;
            if (rampTime < 0) soundScale = 0;
            else if (rampTime < 0.5f)
            {
                soundScale = rampTime / 0.500f;
            }
            SoundManager.The().ChangeVolume (soundScale, 0.2f);
            
			for (int but = 0; but < NUM_BUTTONS; but++)
			{
				buttons[but].Update (goTimer, elapsed);
			}

            // next is saved first so the loop can continue if a marker is unlinked during its own
            // update, since RemoveTickCross clears the removed node's Next.
            TickCross next;

            TickCross ptr = tickCrossList;
            while (ptr != null)
            {
                next = ptr.Next;
                ptr.Update (goTimer);
                ptr = next;
            }
		
            if (goTimer < TIME_LIGHT_START || goTimer > TIME_EYEOPEN_START)
            {
                CheckHospitalDeath();
            }

            UpdateLightPos (elapsed);
            
            CheckButtonPresses();
            
            // Eyelid phases, all with exclusive bounds. From 68 to 74 the eyes close, with
            // percThrough going from 0 to 1. From 254 to 260 they open, with percThrough going
            // from 1 to 0. In between, the black screen shows; at other times neither is shown.
            if (goTimer > TIME_EYECLOSE_START && goTimer < TIME_EYECLOSE_END)
            {
                float percThrough = (goTimer - TIME_EYECLOSE_START) / (TIME_EYECLOSE_END - TIME_EYECLOSE_START);
                UpdateEyeLids(percThrough);
            }
            else if (goTimer > TIME_EYEOPEN_START && goTimer < TIME_EYEOPEN_END)
            {
                float percThrough = (TIME_EYEOPEN_END - goTimer) / (TIME_EYEOPEN_END - TIME_EYEOPEN_START);
                UpdateEyeLids(percThrough);
            }
            else if (goTimer > TIME_EYECLOSE_START && goTimer < TIME_EYEOPEN_END)
            {
                AddBlackControl();
                RemoveEyelidControls();
            }
            else
            {
                RemoveBlackControl();
                RemoveEyelidControls();
            }
        }
        
        UpdateControls();
        return false;
    }

    /// <summary>
    /// Places both lids for percThrough from 0 (open) to 1 (shut). Each lid is half the screen plus
    /// 17.4% tall: 485 pixels at a height of 720, so at 1 the lids overlap by 250. lidInOut = (1 -
    /// cos(3πp)) / 2 blinks: 0 at p 0, 1 at p 1/3, 0 at 2/3 and 1 at 1. Blending it with p squared
    /// gives lidPerc about 0.78 at 1/3 and 0.44 at 2/3.
    /// </summary>
    public void UpdateEyeLids(float percThrough)
    {
        AddEyelidControls();
        RemoveBlackControl();

        int height = (int)(Screen.height * 0.174f);
        int lidHeight = Screen.height / 2 + height;
        double tSin = System.Math.PI * 0.5f * 6 * percThrough;
        float lidInOut = (float)System.Math.Cos(tSin);
        lidInOut = 0.5f * lidInOut + 0.5f;
        lidInOut = 1f - lidInOut;

        float eyeOpen = 1f - percThrough;
        float lidPerc = eyeOpen * lidInOut + (1f - eyeOpen) * percThrough;
        
        // lidPerc 0 puts the top lid at -485, just above the screen, and the bottom lid at 720;
        // lidPerc 1 puts them at 0 and 235.
        float lidTop = (int)(lidPerc * lidHeight) - lidHeight;
        topEyelid.SetDimensions(new UnityEngine.Rect(0, lidTop, Screen.width, lidHeight));
        
        float lidBottom = Screen.height - (int)(lidPerc * lidHeight);
        bottomEyelid.SetDimensions(new UnityEngine.Rect(0, lidBottom, Screen.width, lidHeight));
    }
}
