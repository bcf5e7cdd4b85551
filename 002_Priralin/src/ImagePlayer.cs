/*
 * Plays a list of textures one after another, each for its own number of seconds with a fade, and
 * tells its owner when the list runs out. LoadData fills the image, time and flag arrays from a
 * picinfo text resource. The owner then calls Update with elapsed seconds, which counts timer down
 * and moves to NextStage when it goes negative, and OnGUI, which draws the current image with an
 * alpha taken from timer. Past the last image the owner gets ButtonClicked with
 * ButtonType_ImageTimer, and Update and OnGUI stop.
 */
using UnityEngine;
using System.IO;

public class ImagePlayer:Messenger 
{
	protected Messenger messageTo;
	protected string imageDirectory;
	protected Texture[] images;
	protected bool[] fadeOverTop;
	protected float[] imagesTimes;
	
	private int stage;
	public float timer;
	public float MaxFadeTime;
	private int numImages;
	private float fadeTime;
	
	public ImagePlayer( string directory, Messenger to)
	{
		messageTo = to;
		imageDirectory = directory;
		stage = 0;
		numImages = 0;
		// Once picinfo is loaded, stage 0 takes its time and fade as NextStage gives them.
		timer = -1.0f;
		fadeTime = 1.0f;
		MaxFadeTime =2.0f;
		LoadData(directory);
		// Starting at -1 makes NextStage land on image 0. With no images, stage stays at 0, which
		// already equals numImages, so nothing is drawn and the owner is never told.
		if(numImages > 0) { stage = -1; NextStage(); }
	}
	
	public void NextStage()
	{
		stage++;
		if(stage >= numImages) 
		{
			// end of the queue
			messageTo.ButtonClicked( ButtonType_ImageTimer, this); 
			return;
		}
		timer = imagesTimes[stage];
		// The fade is a quarter of the display time, capped: 4 s gives a 1 s fade, while 12 s
		// gives 3 s, cut to MaxFadeTime.
		fadeTime = timer/ 4.0f;
		if(fadeTime > MaxFadeTime)
		{
			fadeTime = MaxFadeTime;
		}
	}
	
	
	public void OnGUI()
	{
		if(stage >= numImages) { return; }
		
		bool drawOld = false;
		float alphaVal = 1.0f;
		bool fadeOver = false;
		if(stage < numImages -1)
		{
			fadeOver = fadeOverTop[stage+1];
		}
		// Timer counts down from the image's time, so the first branch is the last fadeTime
		// seconds (fade out) and the second is the first seconds (fade in). With 4 s and a 1 s
		// fade, alpha goes 0 to 1 over the first second and 1 to 0 over the last. When the next
		// image is flagged, this one skips its fade out, and its fade-in window doubles while
		// alpha still clamps at 1.
		float fade = fadeTime;
		
		if(fadeOver) { fade *= 2.0f;}
		if(timer < fadeTime && !fadeOver)
		{
			alphaVal = timer / fadeTime;
			if(alphaVal < 0) { alphaVal = 0.0f; }
		}
		else if(timer > (imagesTimes[stage]- (fade)))
		{
			alphaVal = (imagesTimes[stage] -timer) / fadeTime;
			if(alphaVal < 0) { alphaVal = 0.0f; }
			if(alphaVal > 1.0f) { alphaVal = 1.0f; }
			if(stage > 0 && fadeOverTop[stage])
			{
				drawOld = true;
			}
		}
		
		if(drawOld)
		{
			GUI.color = new Color(1.0f,1.0f, 1.0f, 1.0f);
			ScaleMode mode = ScaleMode.ScaleToFit;
			// Square textures are stretched over the whole screen; any other shape is scaled to
			// fit inside it.
			if(images[stage -1].height == images[stage -1].width) 
			{
				mode  = ScaleMode.StretchToFill;
			}
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), images[stage-1], mode, true);
		}
		ScaleMode mode2 = ScaleMode.ScaleToFit;
		if(images[stage].height == images[stage].width) 
		{
			mode2  = ScaleMode.StretchToFill;
		}
		GUI.color = new Color(1.0f,1.0f, 1.0f, alphaVal);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), images[stage], mode2, true);
	}
	
	public void Update( float time)
	{
		if(stage >= numImages) { return; }
		float timeSince = time;
		timer -= timeSince;
		if(timer < 0)
		{
			NextStage();
		}
	}
	
	
	public void LoadData( string directory)
	{
		string desc = directory + "/picinfo";
		Debug.Log(desc);
		StringReader reader = null;
		
		TextAsset picInfo = (TextAsset)Resources.Load(desc, typeof(TextAsset));
		if(picInfo != null) reader = new StringReader(picInfo.text);
		
		if(reader == null) 
		{
			Debug.Log(desc + "not found or not readable");
			return;
		}
		// The first line is the image count; then each image takes two lines, a resource name
		// under the directory and its seconds as a number.
		string str = reader.ReadLine();
		numImages = System.Convert.ToInt32(str);
		string strreport = " numimages - " + numImages;
		Debug.Log(strreport);
		images= new Texture2D[numImages];
		imagesTimes = new float[numImages];
		fadeOverTop= new bool[numImages];
		for(int i= 0; i< numImages; i++)
		{		
			str = reader.ReadLine();
			string fileName = directory + "/" + str;
			strreport = " image - " + fileName;
			Debug.Log(strreport);
			images[i] = (Texture)Resources.Load(fileName);
			if(str[0] == '_')
			{
				fadeOverTop[i] = true;
			}
			else
			{
				fadeOverTop[i] = false;
			}
			str = reader.ReadLine();
			
			// Parsed with the invariant culture, so "2.5" reads the same in every locale.
			imagesTimes[i] = (float)System.Convert.ToDouble(str, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
