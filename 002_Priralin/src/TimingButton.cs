/*
 * Drives one on-screen rhythm button. Each loop of loopLength seconds after Delay_Time has a
 * target point, and an optional second one, and the button lights up as the loop fraction nears a
 * target. The owner loads timing through the Init and Add methods, then calls Update each frame
 * with the game time and the frame time. Update advances loops, computes how lit each target is,
 * opens a press window, moves and fades the button along key-framed tracks and redraws its three
 * UI controls. Clicked, called on input, reports hits and wrong presses, and CheckClicked reports
 * missed windows, all through MessageTo.TimingButtonClicked with a score of 1 or -1.
 */
using System;
using UnityEngine;

public class TimingButton
{
    /// <summary>
    /// Type values choose which set of named UI controls AddControl creates; value 2 maps to the D
    /// controls and 3 to the C controls.
    /// </summary>
    public const int ButtonType_ButtonA = 0;
    public const int ButtonType_ButtonB = 1;
    public const int ButtonType_ButtonD = 2;
    public const int ButtonType_ButtonC = 3;

    /// <summary>
    /// Game time at which loop 0 begins; loop n starts at Delay_Time + n * loopLength, which the
    /// Add*Loop methods write as loop * 2 to match a loopLength of 2 seconds, so loop 3 starts at
    /// 5.45 + 6 = 11.45.
    /// </summary>
    public const float Delay_Time = 5.45f;
    /// <summary>
    /// Every Add method reduces a loop number of 10 or more by this value once, so loop 45 is
    /// stored as 35, and loops 0 and 10 land on the same loop.
    /// </summary>
    public const int Loop_Offset = 10;

    private int numLoopTimes = 0;
    /// <summary>
    /// Per-loop target points, whose Time is compared against the fractional part of the current
    /// loop in Update.
    /// </summary>
    private LoopTime[] loopTimes;

    private int numSecondLoopTimes = 0;
    private LoopTime[] secondLoopTimes;

    private int numPositionTimes = 0;
    private PositionTime[] positionTimes;

    private int numAlphaTimes = 0;
    private AlphaTime[] alphaTimes;

    private bool ignoreEarlyPress = false;
    /// <summary>
    /// Set once the trial is killed and the button has gone unlit; from then on Update returns at
    /// once while the trial stays killed.
    /// </summary>
    private bool bTrialOff = false;

    /// <summary>
    /// Centre of the button as fractions: x across the mid-screen area, y down the screen height.
    /// </summary>
    Vector2 position;
    float loopLength = 2.0f;

    int radius;

    /// <summary>
    /// Index 0 is the moving solid control, 1 the grey shell and 2 the blank shell; all three stay
    /// null until AddControl runs.
    /// </summary>
    private UIControl_TextureRegion[] buttonControl = new UIControl_TextureRegion[3];

    Messenger messageTo;
    Messenger owner;

    int type;
    System.Random timingRandom;
    /// <summary>
    /// Half-width of the lit window as a fraction of a loop; the first constructor widens it to
    /// 0.3.
    /// </summary>
    float onWidth = 0.25f;
    /// <summary>
    /// Target points for the current loop, -1 when the loop has none; Reset sets -100 so nothing
    /// lights before the first loop.
    /// </summary>
    float currentCentreTime;
    float currentSecondTime;
    float currentTime;
    float alpha;
    float startTime = Delay_Time;

    /// <summary>
    /// Counts down after a wrong or missed press; while it is positive, further wrong presses and
    /// automatic misses are not reported.
    /// </summary>
    float noBadPressTime;

    /// <summary>
    /// How close the loop fraction is to each target: 1 at the target, falling to 0 at onWidth
    /// away, and -1 outside the window.
    /// </summary>
    float currentPercFull = 0.0f;
    float secondPercFull = 0.0f;
    int currentLoop;

    int currentAdd;
    int currentAddSecond;
    int currentAddPos;
    int currentAddAlpha;

    /// <summary>
    /// Set when a hit on the first or second target has been reported this loop, so repeated
    /// presses score only once; MoveOnOneLoop clears them.
    /// </summary>
    bool bPressedLoop = false;
    bool bPressedLoop2 = false;

    float scoreMin = 0.0f;
    /// <summary>
    /// A target lit above scoreZero keeps the press window open; scoreMax is the lit level below
    /// which the solid control is dimmed.
    /// </summary>
    float scoreZero = 0.2f;
    /// <summary>
    /// Press window timer: held just under 0.3 while a target is lit, then counting down; a press
    /// counts as good only while it is positive.
    /// </summary>
    float goodPressTimer = -1.0f;
    float scoreMax = 0.6f;
    /// <summary>
    /// Set to 1.5 seconds by a good press; while it is positive, a closing window does not report
    /// an automatic miss.
    /// </summary>
    float lastPressedTimer;

    /// <summary>
    /// Builds a button with no timing data; the random generator is seeded with the type, so
    /// AddRandomPositionLoop gives the same positions for a given type on every run.
    /// </summary>
    public TimingButton(Messenger own, int tpe)
    {
        timingRandom = new System.Random(tpe);

        numLoopTimes = 0;
        numSecondLoopTimes = 0;
        numPositionTimes = 0;

        loopLength = 2.0f;
        position = new Vector2(0.5f, 0.5f);

        bTrialOff = false;


        radius = (int)(Screen.height / 12);

        owner = own;

        scoreMin = 0.0f;
        scoreZero = 0.2f;
        goodPressTimer = -1.0f;
        scoreMax = 0.6f;

        messageTo = own;
        startTime = Delay_Time;
        onWidth = 0.3f;
        type = tpe;
        alpha = 0.0f;

        ignoreEarlyPress = false;

        buttonControl[0] = null;
        buttonControl[1] = null;
        buttonControl[2] = null;

        // Reset sets the loop, timer and lit-level state, including currentLoop = -1.
        Reset();
    }
    /// <summary>
    /// Shares the given button's position and alpha key arrays as the same array objects, so a
    /// change through either button affects both; loop target arrays are not taken from it and have
    /// to be set separately.
    /// </summary>
    public TimingButton(Messenger own, TimingButton button, int tpe)
    {
        timingRandom = new System.Random(tpe);
        buttonControl[0] = null;
        buttonControl[1] = null;
        buttonControl[2] = null;

        loopLength = 2.0f;
        position = new Vector2(0.5f, 0.5f);

        radius = (int)(Screen.height / 14);

        owner = own;

        scoreMin = 0.0f;
        scoreZero = 0.2f;
        scoreMax = 0.6f;

        messageTo = own;
        startTime = Delay_Time;
        onWidth = 0.25f;
        type = tpe;
        alpha = 0.0f;

        numPositionTimes = button.NumPositionTimes;
        positionTimes = button.PositionTimes;
        numAlphaTimes = button.NumAlphaTimes;
        alphaTimes = button.AlphaTimes;

        Reset();
    }
    public LoopTime[] LoopTimes
    {
        get
        {
            return loopTimes;
        }
        set
        {
            loopTimes = value;
        }
    }
    public int NumLoopTimes
    {
        get
        {
            return numLoopTimes;
        }
        set
        {
            numLoopTimes = value;
        }
    }
    public bool IgnoreEarlyPress
    {
        get
        {
            return ignoreEarlyPress;
        }
        set
        {
            ignoreEarlyPress = value;
        }
    }

    public LoopTime[] SecondLoopTimes
    {
        get
        {
            return secondLoopTimes;
        }
        set
        {
            secondLoopTimes = value;
        }
    }
    public int NumSecondLoopTimes
    {
        get
        {
            return numSecondLoopTimes;
        }
        set
        {
            numSecondLoopTimes = value;
        }
    }

    public PositionTime[] PositionTimes
    {
        get
        {
            return positionTimes;
        }
        set
        {
            positionTimes = value;
        }
    }
    public int NumPositionTimes
    {
        get
        {
            return numPositionTimes;
        }
        set
        {
            numPositionTimes = value;
        }
    }
    public AlphaTime[] AlphaTimes
    {
        get
        {
            return alphaTimes;
        }
        set
        {
            alphaTimes = value;
        }
    }
    public int NumAlphaTimes
    {
        get
        {
            return numAlphaTimes;
        }
        set
        {
            numAlphaTimes = value;
        }
    }
    public int Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
        }
    }
    public Vector2 Position
    {
        get
        {
            return position;
        }
        set
        {
            position = value;
        }
    }
    public Messenger MessageTo
    {
        get
        {
            return messageTo;
        }
        set
        {
            messageTo = value;
        }
    }
    public Messenger Owner
    {
        get
        {
            return owner;
        }
        set
        {
            owner = value;
        }
    }
    public float CurrentTime
    {
        get
        {
            return currentTime;
        }
        set
        {
            currentTime = value;
        }
    }
    public float CurrentPercFull
    {
        get
        {
            return currentPercFull;
        }
        set
        {
            currentPercFull = value;
        }
    }

    /// <summary>
    /// Creates the moving, grey and blank controls for this button's type in UISystem and keeps
    /// them in buttonControl. An unrecognised type creates nothing and leaves buttonControl[0]
    /// null, so Update calls this again every frame.
    /// </summary>
    public void AddControl()
    {
        // Only allow this once
        if (buttonControl[0] != null)
        {
            return;
        }

        // We're working now!
        if (type == ButtonType_ButtonA)
        {
            UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_A_Moving"));
            UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_A_Grey"));
            UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_A_Blank"));

            buttonControl[0] = (UIControl_TextureRegion)UISystem.GetControlByName("Button_A_Moving");
            buttonControl[1] = (UIControl_TextureRegion)UISystem.GetControlByName("Button_A_Grey");
            buttonControl[2] = (UIControl_TextureRegion)UISystem.GetControlByName("Button_A_Blank");
        }
        else if (type == ButtonType_ButtonB)
        {
            UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_B_Moving"));
            UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_B_Grey"));
            UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_B_Blank"));

            buttonControl[0] = (UIControl_TextureRegion)UISystem.GetControlByName("Button_B_Moving");
            buttonControl[1] = (UIControl_TextureRegion)UISystem.GetControlByName("Button_B_Grey");
            buttonControl[2] = (UIControl_TextureRegion)UISystem.GetControlByName("Button_B_Blank");
        }
        else if (type == ButtonType_ButtonC)
        {
            UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_C_Moving"));
            UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_C_Grey"));
            UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_C_Blank"));

            buttonControl[0] = (UIControl_TextureRegion)UISystem.GetControlByName("Button_C_Moving");
            buttonControl[1] = (UIControl_TextureRegion)UISystem.GetControlByName("Button_C_Grey");
            buttonControl[2] = (UIControl_TextureRegion)UISystem.GetControlByName("Button_C_Blank");
        }
        else if (type == ButtonType_ButtonD)
        {
            UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_D_Moving"));
            UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_D_Grey"));
            UISystem.AddControl(UIControlFactory.Instance().CreateControl("Button_D_Blank"));

            buttonControl[0] = (UIControl_TextureRegion)UISystem.GetControlByName("Button_D_Moving");
            buttonControl[1] = (UIControl_TextureRegion)UISystem.GetControlByName("Button_D_Grey");
            buttonControl[2] = (UIControl_TextureRegion)UISystem.GetControlByName("Button_D_Blank");
        }

        RefreshControl();
    }

    /// <summary>
    /// Places all three controls on the same square of side 2 * radius centred on position, then
    /// reapplies alphas. For example, a 720-pixel-high screen gives radius 60, and position.y 0.5
    /// gives a 120 by 120 square whose top edge is at y 300.
    /// </summary>
    public void RefreshControl()
    {
        if (buttonControl[0] == null)
        {
            return;
        }

        radius = (int)(Screen.height / 12);
        // x maps 0..1 across the mid-screen area starting at its left edge; y maps 0..1 over the
        // full screen height.
        Vector2 middle = new Vector2(game.MainScreen.MidScreenLeft() + position.x * game.MainScreen.MidScreenWidth(), position.y * Screen.height);
        
        Rect r = new Rect((int)middle.x - radius, (int)middle.y - radius, 2 * radius, 2 * radius);
        buttonControl[0].SetDimensions(r);
        buttonControl[1].SetDimensions(r);
        buttonControl[2].SetDimensions(r);

        UpdateControlAlphas();
    }

    /// <summary>
    /// Allocates num empty entries and restarts filling at slot 0; AddLoopTime then fills them in
    /// order, and a call beyond num throws IndexOutOfRangeException.
    /// </summary>
    public void InitLoopTimes(int num)
    {
        NumLoopTimes = num;
        LoopTimes = new LoopTime[NumLoopTimes];
        for (int i = 0; i < num; i++)
        {
            LoopTimes[i] = new LoopTime();
            LoopTimes[i].Loop = -1;
            LoopTimes[i].Time = -1.0f;
        }
        
        currentAdd = 0;
    }
    public void InitSecondLoopTimes(int num)
    {
        NumSecondLoopTimes = num;
        SecondLoopTimes = new LoopTime[NumSecondLoopTimes];
        for (int i = 0; i < num; i++)
        {
            SecondLoopTimes[i] = new LoopTime();
            SecondLoopTimes[i].Loop = -1;
            SecondLoopTimes[i].Time = -1.0f;
        }

        currentAddSecond = 0;
    }
    public void InitPositionTimes(int num)
    {
        NumPositionTimes = num;
        PositionTimes = new PositionTime[NumPositionTimes];
        for (int i = 0; i < num; i++)
        {
            PositionTimes[i] = new PositionTime();
            PositionTimes[i].Position = new Vector2(0.0f, 0.0f);
            PositionTimes[i].Time = -1.0f;
        }

        currentAddPos = 0;
    }
    public void InitAlphaTimes(int num)
    {
        // Reserves room for the 21 fixed key frames added below, so the caller's num counts only
        // its own entries, which AddAlphaLoop appends after these.
        num += 21;

        NumAlphaTimes = num;
        AlphaTimes = new AlphaTime[NumAlphaTimes];
        for (int i = 0; i < num; i++)
        {
            AlphaTimes[i] = new AlphaTime();
            AlphaTimes[i].Alpha = 0.0f;
            AlphaTimes[i].Time = -1.0f;
        }

        currentAddAlpha = 0;

        // Alpha is 0 for visible, +1 to fade toward the blank shell and -1 to fade toward the grey
        // shell. See UpdateControlAlphas. The entries must stay in time order for UpdateAlpha.
        AddAlphaLoop(0.0f, 0);
        // Loop 45 becomes loop 35 at 5.45 + 70 = 75.45 seconds, and loop 47 reaches the blank
        // shell at 79.45.
        AddAlphaLoop(0.0f, 45);
        AddAlphaLoop(1.0f, 47);
        AddAlphaLoop(1.0f, 55);
        AddAlphaLoop(0.0f, 57);
        AddAlphaLoop(0.0f, 59);
        AddAlphaLoop(-1.0f, 62);
        AddAlphaLoop(-1.0f, 67);
        AddAlphaLoop(0.0f, 70);
        AddAlphaLoop(0.0f, 88);
        AddAlphaLoop(-1.0f, 91);
        AddAlphaLoop(-1.0f, 99);
        AddAlphaLoop(1.0f, 104);
        AddAlphaLoop(1.0f, 112);
        AddAlphaLoop(0.0f, 115);

        AddAlphaLoop(0.0f, 170);
        AddAlphaLoop(-1.0f, 171);
        AddAlphaLoop(-1.0f, 175);
        AddAlphaLoop(1.0f, 176);
        AddAlphaLoop(1.0f, 180);
        AddAlphaLoop(0.0f, 182);
    }
    /// <summary>
    /// Loops must be added in ascending order, because GetLoopTime stops at the first entry past
    /// the requested loop.
    /// </summary>
    public void AddLoopTime(int loop, float time)
    {
        if (loop >= Loop_Offset)
        {
            loop -= Loop_Offset;
        }

        LoopTimes[currentAdd].Loop = loop;
        LoopTimes[currentAdd].Time = time;
        currentAdd++;
    }
    public void AddSecondLoopTime(int loop, float time)
    {
        
        if (loop >= Loop_Offset)
        {
            loop -= Loop_Offset;
        }

        SecondLoopTimes[currentAddSecond].Loop = loop;
        SecondLoopTimes[currentAddSecond].Time = time;
        currentAddSecond++;
    }
    public void AddPositionTime(Vector2 pos, float time)
    {
        PositionTimes[currentAddPos].Position = pos;
        PositionTimes[currentAddPos].Time = time;
        currentAddPos++;
    }
    /// <summary>
    /// Keys the position to the start time of the given loop; for example, loop 4 maps to 5.45 + 8
    /// = 13.45 seconds.
    /// </summary>
    public void AddPositionLoop(Vector2 pos, int loop)
    {
        if (loop >= Loop_Offset)
        {
            loop -= Loop_Offset;
        }

        float time = Delay_Time + (loop * 2);

        PositionTimes[currentAddPos].Position = pos;
        PositionTimes[currentAddPos].Time = time;
        currentAddPos++;
    }
    public void AddRandomPositionLoop(int loop)
    {
        if (loop >= Loop_Offset)
        {
            loop -= Loop_Offset;
        }

        // Each coordinate falls in 0.1..0.9, keeping the button away from the edges of its area.
        float xPos = 0.1f + 0.8f * (float)timingRandom.NextDouble();
        float yPos = 0.1f + 0.8f * (float)timingRandom.NextDouble();

        Vector2 pos = new Vector2(xPos, yPos);

        float time = Delay_Time + (loop * 2);

        PositionTimes[currentAddPos].Position = pos;
        PositionTimes[currentAddPos].Time = time;
        currentAddPos++;
    }

    public void AddAlphaLoop(float alphaLevel, int loop)
    {
        if (loop >= Loop_Offset)
        {
            loop -= Loop_Offset;
        }

        float time = Delay_Time + (loop * 2);

        AlphaTimes[currentAddAlpha].Alpha = alphaLevel;
        AlphaTimes[currentAddAlpha].Time = time;
        currentAddAlpha++;
    }

    /// <summary>
    /// Returns to the state before loop 0 and drops the control references, so the next Update at
    /// or after startTime calls AddControl again; key arrays and pressed flags keep their values.
    /// </summary>
    public void Reset()
    {
        noBadPressTime = 0.0f;

        currentTime = 0.0f;
        currentLoop = -1;
        currentCentreTime = -100.0f;
        currentSecondTime = -100.0f;
        currentPercFull = 0.0f;
        secondPercFull = 0.0f;
        buttonControl[0] = null;
        buttonControl[1] = null;
        buttonControl[2] = null;

        goodPressTimer = -1.0f;
        startTime = Delay_Time;

        ignoreEarlyPress = false;
    }

    /// <summary>
    /// Handles a press. Inside an open window it reports a score of 1 with an ease-in factor, at
    /// most once per target per loop. Outside a window it reports -1, but only while noBadPressTime
    /// is not positive.
    /// </summary>
    public void Clicked(bool auto)
    {
        if (goodPressTimer > 0.0f)
        {
            float easeInPerc = 0.0f;

            if (goodPressTimer > 0.0f)
            {
                if (goodPressTimer > 0.3f)
                {
                    easeInPerc = 1.0f;
                }
                else
                {
                    // For example, a window timer of 0.15 gives an ease-in of 0.5; the factor is 1
                    // only when the timer is above 0.3.
                    easeInPerc = goodPressTimer / 0.3f;
                }
            }

            // The second target takes the press only when it exists for this loop and is lit more
            // than the first.
            if (currentSecondTime >= 0 && secondPercFull > currentPercFull)
            {
                if (!bPressedLoop2)
                {
                    MessageTo.TimingButtonClicked(this, type, owner, 1.0f, easeInPerc, auto);
                }
                bPressedLoop2 = true;

                lastPressedTimer = 1.5f;
            }
            else
            {
                if (!bPressedLoop)
                {
                    MessageTo.TimingButtonClicked(this, type, owner, 1.0f, easeInPerc, auto);
                }
                bPressedLoop = true;

                lastPressedTimer = 1.5f;
            }
            
        }
        else
        {
            if (noBadPressTime <= 0)
            {
                noBadPressTime = 0.5f;

                MessageTo.TimingButtonClicked(this, type, owner, -1.0f, 0.0f, auto);
            }
        }
    }

    /// <summary>
    /// Called from Update each frame. It re-arms the press window while either target is lit above
    /// scoreZero. When the window runs out with no good press in the last 1.5 seconds and no recent
    /// bad press, it reports one automatic miss. After that the timer stays at or below zero until
    /// the window reopens.
    /// </summary>
    public void CheckClicked(float elapse)
    {
        if (currentPercFull > scoreZero || secondPercFull > scoreZero)
        {
            goodPressTimer = 0.3f;
        }

        if (lastPressedTimer > 0)
        {
            lastPressedTimer -= elapse;
        }

        if (goodPressTimer > 0.0f)
        {
            goodPressTimer -= elapse;

            // Auto clicking bits.
            if (goodPressTimer <= 0 && lastPressedTimer <= 0 && noBadPressTime <= 0)
            {
                MessageTo.TimingButtonClicked(this, type, owner, -1.0f, 0.0f, true);
                noBadPressTime = 0.5f;
            }
        }
    }

    // Pass in which loop to check
    public float GetLoopTime(int loop)
    {
        // Returns the Time of the last entry whose Loop is at or below the requested loop,
        // stopping at the first larger Loop, or -1 when no entry qualifies; entries for loops 0
        // and 4 give loop 0's time for loops 0 to 3 and loop 4's time from then on.
        float ret = -1.0f;

        for (int i = 0; i < numLoopTimes; i++)
        {
            if (LoopTimes[i].Loop <= loop)
            {
                ret = LoopTimes[i].Time;
            }
            else
            {
                break;
            }
        }

        return ret;
    }
    public float GetSecondLoopTime(int loop)
    {
        float ret = -1.0f;

        for (int i = 0; i < numSecondLoopTimes; i++)
        {
            if (SecondLoopTimes[i].Loop <= loop)
            {
                ret = SecondLoopTimes[i].Time;
            }
            else
            {
                break;
            }
        }

        return ret;
    }
    /// <summary>
    /// Interpolates linearly between the last key before goTime and the first key at or after it;
    /// the denominator is positive because nextTime.Time &gt;= goTime &gt; lastTime.Time. Before
    /// the first key or after the last, position is left unchanged. For example, keys (0.2, 0.5) at
    /// 5.45 and (0.6, 0.5) at 7.45 give (0.4, 0.5) at 6.45.
    /// </summary>
    public void UpdatePosition(float goTime)
    {
        PositionTime lastTime = null;
        PositionTime nextTime = null;

        bool bFoundLast = false;
        bool bFoundNext = false;

        for (int i = 0; i < NumPositionTimes; i++)
        {
            if (positionTimes[i].Time < goTime)
            {
                lastTime = positionTimes[i];
                bFoundLast = true;
            }
            else if (positionTimes[i].Time >= goTime)
            {
                nextTime = positionTimes[i];
                bFoundNext = true;
                break;
            }
        }

        if (bFoundLast)
        {
            if (bFoundNext)
            {
                float perc = (goTime - lastTime.Time) / (nextTime.Time - lastTime.Time);
                position = (perc * nextTime.Position) + ((1.0f - perc) * lastTime.Position);
            }
        }
    }

    /// <summary>
    /// Works like UpdatePosition over alphaTimes: halfway between a 0 key and a 1 key alpha is 0.5,
    /// and outside the keyed span alpha keeps its last value.
    /// </summary>
    public void UpdateAlpha(float goTime)
    {
        AlphaTime lastTime = null;
        AlphaTime nextTime = null;

        bool bFoundLast = false;
        bool bFoundNext = false;

        for (int i = 0; i < NumAlphaTimes; i++)
        {
            if (alphaTimes[i].Time < goTime)
            {
                lastTime = alphaTimes[i];
                bFoundLast = true;
            }
            else if (alphaTimes[i].Time >= goTime)
            {
                nextTime = alphaTimes[i];
                bFoundNext = true;
                break;
            }
        }

        if (bFoundLast)
        {
            if (bFoundNext)
            {
                float perc = (goTime - lastTime.Time) / (nextTime.Time - lastTime.Time);
                alpha = (perc * nextTime.Alpha) + ((1.0f - perc) * lastTime.Alpha);
            }
        }
    }
        
    /// <summary>
    /// Advances to the next loop, loads its target times and clears the per-loop pressed flags.
    /// </summary>
    public void MoveOnOneLoop(bool bFirst)
    {
        currentLoop++;

        if (bFirst)
        {
        }

        currentCentreTime = GetLoopTime(currentLoop);
        currentSecondTime = GetSecondLoopTime(currentLoop);

        bPressedLoop = false;
        bPressedLoop2 = false;
    }

    /// <summary>
    /// The order of steps matters: lit levels are computed before CheckClicked reads them, and
    /// position and alpha are updated before RefreshControl draws them.
    /// </summary>
    public void Update(float goTime, float elapsedTime)
    {
        if (goTime < startTime)
        {
            return; // wait until button is ready.
        }

        if (buttonControl[0] == null)
        {
            AddControl();
        }

        // After the trial is killed, the button keeps working until neither target is lit, then
        // switches itself off for good, so a lit beat still finishes.
        if (game.MainScreen.bTrialKilled)
        {
            if (bTrialOff)
            {
                // I'm dead!
                return;
            }
            else
            {
                if (currentPercFull < 0.0f && secondPercFull < 0.0f)
                {
                    bTrialOff = true;
                    return;
                }
            }
        }

        if (noBadPressTime > 0)
        {
            noBadPressTime -= elapsedTime;
        }


        // For example, goTime 9.95 gives (9.95 - 5.45) / 2 = 2.25, which is loop 2 at fraction
        // 0.25.
        float currentScaleLoop = (goTime - startTime) / loopLength;

        int intLoop = (int)currentScaleLoop;

        bool bFirst = true;
        // If several loop starts passed since the last frame, this catches up one loop at a time,
        // so each loop's targets are loaded in turn.
        while (intLoop > currentLoop)
        {
            MoveOnOneLoop(bFirst);
            bFirst = false;
        }

        currentScaleLoop -= intLoop;

        // With onWidth 0.25, a target of 0.3 and a fraction of 0.25 give diff 0.05 and a lit level
        // of 0.8; a target of -1 or -100 is always farther away than onWidth, so it gives -1.
        float diff = System.Math.Abs(currentScaleLoop - currentCentreTime);
        if (diff > onWidth)
        {
            currentPercFull = -1.0f;
        }
        else
        {
            currentPercFull = 1.0f - (diff / onWidth);
        }

        float diffSecond = System.Math.Abs(currentScaleLoop - currentSecondTime);
        if (diffSecond > onWidth)
        {
            secondPercFull = -1.0f;
        }
        else
        {
            secondPercFull = 1.0f - (diffSecond / onWidth);
        }

        CheckClicked(elapsedTime);
        UpdatePosition(goTime);
        UpdateAlpha(goTime);

        RefreshControl();
    }

    /// <summary>
    /// Splits visibility among the three controls. The solid control is hidden before the first
    /// loop and while neither target is lit. Otherwise a positive alpha fades it into the blank
    /// shell and a negative alpha into the grey shell, with the shell taking the share the solid
    /// control loses.
    /// </summary>
    private void UpdateControlAlphas()
    {
        if (buttonControl[0] == null)
        {
            return;
        }

        float showSizeAlpha = 1.0f;
        float shell = 1.0f;

        if (currentLoop < 0)
        {
            showSizeAlpha = 0.0f;
        }
        else if (currentPercFull < 0.0f && secondPercFull < 0.0f)
        {
            showSizeAlpha = 0.0f;
        }
        else if (alpha > 0.0f)
        {
            showSizeAlpha = 1.0f - alpha;
            shell = alpha;
        }
        else if (alpha < 0.0f)
        {
            showSizeAlpha = alpha + 1.0f;
            shell = -alpha;
        }

        // Lit level 0.5 with alpha 0 gives the solid control 0.5 * 0.7 = 0.35, dimmed because 0.5
        // is below scoreMax; lit level 0.8 with alpha 0.5 gives 0.4 to the solid control and 0.4
        // to the blank shell.
        float perc = currentPercFull;
        if (secondPercFull > perc)
        {
            perc = secondPercFull;
        }

        // Solid
        float newAlpha = perc * showSizeAlpha;
        if (perc < scoreMax)
        {
            newAlpha *= 0.7f;
        }

        buttonControl[0].SetColour(new Color(1.0f, 1.0f, 1.0f, newAlpha));

        float greyAlpha = 0.0f;
        float blankAlpha = 0.0f;

        if (alpha > 0.0f)
        {
            blankAlpha = perc * shell;
        }
        else if (alpha < 0.0f)
        {
            greyAlpha = perc * shell;
        }

        buttonControl[1].SetColour(new Color(1.0f, 1.0f, 1.0f, greyAlpha));
        buttonControl[2].SetColour(new Color(1.0f, 1.0f, 1.0f, blankAlpha));
    }
}
