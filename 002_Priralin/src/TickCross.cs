using UnityEngine;

public class TickCross
{
	private bool isTick;			// tick or cross
	private float timer;			// time left for TickCross
	private int id;					// identifier for control
	private float totalTime;		// total life time
	private Vector2 startPosition;	// start position of control
	private Vector2 endPosition;	// end position of control
	private TickCross next;			// next TickCross in game queue
	private float startSize;		// half-width of control at start
	private float endSize;			// half-width of control at end
	private float startTime;		// game time at start 

	private UIControl_TextureRegion control;

	//constructor
	public TickCross (bool tick, Vector2 start, Vector2 end, float time, float goTime, int tickID)
	{
		// The marker grows from 1/16 to 1/2 of the screen height, as a half-width.
		startSize = Screen.height/16.0f;
		endSize = (Screen.height/2.0f);

		totalTime = time;
		timer = totalTime;
		startPosition = start;
		endPosition = end;
		next = null;
		isTick = tick;
		startTime = goTime;
		control = null;
		id = tickID;

	}

	public bool IsTick
	{
		get 
		{
			return isTick;
		}
		set 
		{
			isTick = value;
		}
	}

	public Vector2 StartPosition
	{
		get 
		{
			return startPosition;
		}
		set 
		{
			startPosition = value;
		}
	}
	
	public Vector2 EndPosition
	{
		get 
		{
			return endPosition;
		}
		set 
		{
			endPosition = value;
		}
	}

	public TickCross Next
	{
		get 
		{
			return next;
		}
		set 
		{
			next = value;
		}
	}

	public float Timer
	{
		get 
		{
			return timer;
		}
		set 
		{
			timer = value;
		}
	}

	//create the control and add it to control system 
	public void AddControl()
	{
		if (control != null)
		{
			return;		// already made control
		}
		if (isTick)
		{
			control = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Tick_Image");
		}
		else
		{
			control = (UIControl_TextureRegion)UIControlFactory.Instance().CreateControl("Cross_Image");
		}
		control.SetName("Tick_Cross_" + id);
		UISystem.AddControl(control);

		RefreshControl();
	}

	//remove control from control system
	public void RemoveControl()
	{
		if (control == null)
		{
			return;		// no control to remove
		}
		else
		{
			UISystem.RemoveControl(control);
		}
	}

	//update the control location etc
	public void RefreshControl()
	{
		if (control == null)
		{
			return;		// control not made yet
		}

		// ratio runs from 1 down to 0 over the marker's life; alpha is ratio squared, so at
		// half-life it is 0.25.
		float ratio = timer/totalTime;
		float nratio = 1.0f - ratio;
		Vector2 pos = startPosition * ratio + endPosition * nratio;

		float size = startSize + (endSize - startSize) * nratio;

		float alpha = ratio*ratio;

		// x is a fraction of the middle screen area and y a fraction of the screen height.
		Vector2 screenPos = new Vector2(game.MainScreen.MidScreenLeft() + pos.x * game.MainScreen.MidScreenWidth(), pos.y * Screen.height);
		Rect rect = new Rect((int)screenPos.x - (int)size,(int)screenPos.y - (int)size, 2 * (int)size, 2 * (int)size);
		
		control.SetDimensions(rect);
		control.SetColour(new Color(1.0f,1.0f,1.0f,alpha));
	}

	public void Update(float goTime)
	{
		float time = goTime - startTime;

		timer = totalTime - time;
		// The marker is removed once its life is over, or if the game time falls clearly before
		// its start time.
		if (timer < 0 || time < -0.01f)
		{
			game.MainScreen.RemoveTickCross(this);
			return;
		}

		RefreshControl();
	}

}
