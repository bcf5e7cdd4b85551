/*
 * Base class for objects that receive UI callbacks (button clicks, timed clicks with score values,
 * and yes/no results), each an empty virtual method that subclasses override. The integer
 * constants name the button ids and flags passed to these callbacks.
 */
using UnityEngine;

public class Messenger {
	
	public const int ButtonType_A = 0;
	public const int ButtonType_LeftStick = 1;
	public const int ButtonType_RightStick =2;
	public const int ButtonType_B =3;
	public const int ButtonType_Start =4;
	public const int ButtonType_Y =5;
	public const int ButtonType_ImageTimer =5;
	public const int ButtonType_Image =6;
	
	public const int Flag_MoveCamera = 1; 
	public const int Flag_Close = 1;
	
	public Messenger() {
	}
	
	
	public virtual void ButtonClicked( int button, Messenger clicker ) 
	{ 
	}
		
		
	public virtual void TimingButtonClicked(TimingButton but, int button, Messenger clicker, 
											float score, float zen, bool auto)
	{
		
	}
	
	
	public virtual void SureResult( bool bResult, int passParam)
	{
	}
}
