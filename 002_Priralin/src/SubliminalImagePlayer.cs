/*
 * Flashes a randomly chosen image from a picinfo list for a brief random time, then stays blank
 * for a while. Update switches between idle and showing. While idle, it draws a random number
 * every randTime seconds, and with probability randChance picks an image and shows it for between
 * minTime and maxTime seconds. OnGUI draws the current image as a centred square. The public
 * properties change these values between calls.
 */
using System;
using System.IO;
using UnityEngine;

//a class to load and play  set of images
public class SubliminalImagePlayer : Messenger 
{
	protected Messenger messageTo;		

	protected string imageDirectory;

	protected Texture[] images;
	protected bool[] fadeOverTop;
	protected float[] imagesTimes;

	private int currentImage;
	public float timer;

	private int numImages;

	private System.Random	subRandom;

	private float minTime;
	private float maxTime;
	private float randChance;
	private float randTime;
	private float screenEdgeMargin;

	//consturctor
	public SubliminalImagePlayer(string directory, Messenger to)
	{
		// A fixed seed gives the same sequence of flashes and picks every time a player is built.
		subRandom = new System.Random(1980);

		messageTo = to;
		imageDirectory = directory;
		currentImage = -1;
		numImages = 0;
		// A negative timer makes the first Update draw straight away.
		timer = -1;

		minTime = 0.1f;
		maxTime = 0.3f;
		randChance = 0.1f;
		randTime = 0.2f;
		screenEdgeMargin = 0.0f;

		LoadData(directory);
	}
	public float RandChance
	{
		get { return randChance;}
		set { randChance = value;}
	}
	public float ScreenEdgeMargin
	{
		get { return screenEdgeMargin;}
		set { screenEdgeMargin = value;}
	}
	public float RandTime
	{
		get { return randTime;}
		set { randTime = value;}
	}
	public float MinTime
	{
		get { return minTime;}
		set { minTime = value;}
	}
	public float MaxTime
	{
		get { return maxTime;}
		set { maxTime = value;}
	}

	//draw on screen
	public void OnGUI()
	{
		if (currentImage >= numImages ||  currentImage < 0){
			return;
		}

		ScaleMode sm = ScaleMode.StretchToFill;

		GUI.color = new Color(1.0f,1.0f,1.0f,1.0f);
		// The square's side is the screen width minus the margin on each side, or the screen
		// height if that is smaller. Example: at 1280×720 with margin 0.1, the width is 1024, so a
		// 720 square is drawn at x = 128 + 152 = 280.
		float width = Screen.width * ( 1.0f - 2 *screenEdgeMargin);
		float x = Screen.width * screenEdgeMargin; 
		if (width < Screen.height){
			float y = 0.5f * (Screen.height - width);
			GUI.DrawTexture(new Rect(x, y, width, width), images[currentImage], sm, true);
		}else {
			float extraX = 0.5f * (width - Screen.height);
			GUI.DrawTexture(new Rect(x + extraX, 0, Screen.height, Screen.height), images[currentImage], sm, true);
		}
	}

	public void Update(float time)
	{
		if (currentImage < 0)
		{
			timer -= time;
			if (timer < 0)
			{
				// With the defaults (a chance of 0.1 and a draw every 0.2 s), a flash starts after
				// about 2 s of idle time on average.
				float ran = (float)subRandom.NextDouble(); 
				if (ran < randChance )
				{
					// Next returns 0 to numImages-1. With no images, it returns 0, which OnGUI
					// rejects, so nothing is drawn.
					currentImage = subRandom.Next(numImages);
					timer = (float) (( maxTime - minTime) * subRandom.NextDouble()) + minTime;
				}else {
					timer = randTime;
				}
			}
		}
		else
		{
			timer -= time;
			if (timer < 0)
			{
				currentImage = -1;
				timer = randTime;
			}
		}
	}

	public void LoadData(string directory)
	{
		string fileName = directory + "/" + "picinfo";	
		Debug.Log(fileName);
		
		StringReader reader = null;

		TextAsset bindata= Resources.Load(fileName, typeof(TextAsset)) as TextAsset;
		if ( bindata == null )
		{
			Debug.Log(fileName + "not found or not readable");
			return;
		}
		reader = new StringReader(bindata.text);

		string text = reader.ReadLine();
		numImages = Convert.ToInt32(text);
		string mes = " numimages - " + numImages;
		Debug.Log(mes);

		images = new Texture2D[numImages];
		imagesTimes =new float[numImages];
		fadeOverTop =new bool[numImages];
		for (int i = 0; i < numImages; i++)
		{
			text = reader.ReadLine();
			string name = directory + "/" + text;
			mes = " image - " + name;
			Debug.Log(mes);
			images[i] = Resources.Load(name) as Texture;

			if (text[0] == '_')
			{
				fadeOverTop[i] = true;
			}
			else
			{
				fadeOverTop[i] = false;
			}
		
			text = reader.ReadLine();
			// Parsed with the invariant culture, so "2.5" reads the same in every locale.
			imagesTimes[i] = (float) Convert.ToDouble(text, System.Globalization.CultureInfo.InvariantCulture);
		}


	}

}
