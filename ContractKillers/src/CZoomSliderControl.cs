/*
 * A vertical slider whose knob travels along a circular arc rather than a straight track. Progress
 * from 0 to 1 maps to an angle between +m_maxAngle and -m_maxAngle around the track's vertical
 * center, and Paint and HandleLock derive the knob position with the same formula. A press locks
 * only if it lands on the knob, and drags while locked turn the touch point into an angle with
 * atan and feed it back as progress.
 */
using System;
using com.zenmetor.shared;

public class CZoomSliderControl : CSliderControl
{
	private int m_maxAngle;
	private int m_xOffset;
	private int m_radius;
	private int m_SliderImageWidth;
	private int m_SliderImageHeight;
	private bool m_IsLocked;
	
	public CZoomSliderControl(ImageRes resSlider, ImageRes resTrack) : base(resSlider, resTrack, ESliderType.VERTICAL)
	{
		m_maxAngle = 0;
		m_xOffset = 0;
		m_radius = 0;
		
		m_IsLocked = false;

		SetProgress(1);
		SetAlign(Window.ALIGN_VCENTER | Window.ALIGN_HCENTER);
		Window.GetImageSize(resSlider, out m_SliderImageWidth, out m_SliderImageHeight);
	}
	
	public void SetParams(int angle, int xOffset, int radius)
	{
		m_maxAngle = angle;
		m_xOffset = xOffset;
		m_radius = radius;
		
		// Sets outset spacing from half the screen width plus the x offset.
		SetOutsetSpacing(0, (App.DGH().GetScreenWidth() >> 1) + xOffset);
	}
	
    public override void OnPointerPressed( ref Event e ) { HandleLock(ref e); }
	public override void OnPointerDragged( ref Event e ) { HandleTouch(ref e); }
	public override void OnPointerReleased( ref Event e ) { HandleUnlock(ref e); }

	public override void Paint( ref com.zenmetor.shared.ICGraphics2d g )
	{
		 //draw selline
		DrawImage(ref g, GetTrackSurface(), 0, 0, Graphics2d.TOP | Graphics2d.LEFT);
		
		float p = GetProgress();				// [0..1]
		// With maxAngle 30 and progress 0.75 this gives |0.5-0.75|*2*30 = 15 degrees; progress 0.5
		// puts the knob at the center, at angle 0.
		float a = System.Math.Abs(0.5f-p)*2*m_maxAngle*3.14159f/180;		// [0..m_maxAngle] (radians)
		float costh = (float)System.Math.Cos(a);
		float sinth = (float)System.Math.Sin(a);
		int sy = (int)(m_radius*sinth);
		// Above 0.5 the knob sits below the track center, because slider_y = YC - sy.
		if (p > 0.5f)
			sy = -sy;
		int YC = GetTrackSize().y >> 1;
		
		int slider_x = (int)(m_radius*costh - m_xOffset);
		int slider_y = YC - sy;
		
		DrawImage(ref g, GetSliderSurface(), slider_x - (GetSliderSize().x >> 1), slider_y - (GetSliderSize().y >> 1), Graphics2d.TOP | Graphics2d.LEFT);
	}
	
	//////////////////////////////////////////////////////////////////////////
	private void HandleLock(ref Event e)
	{
		float p = GetProgress();				// [0..1]
		float a = System.Math.Abs(0.5f-p)*2*m_maxAngle*3.14159f/180;		// [0..m_maxAngle] (radians)
		float costh = (float)System.Math.Cos(a);
		float sinth = (float)System.Math.Sin(a);
		int YC = GetTrackSize().y >> 1;
		
		int sy = (int)(p > 0.5f ? -(m_radius*sinth) : m_radius*sinth);
		
		int slider_x = (int)(m_radius*costh - m_xOffset);
		int slider_y = YC - sy;
		
		int mx = e.ParamsUint(0);
		int my = e.ParamsUint(1);
		
		// Locks only when the press lies within half the knob image's width and height of the
		// knob's computed center.
		m_IsLocked = (MathLib.Abs(slider_x - mx) < (m_SliderImageWidth >> 1) && MathLib.Abs(slider_y - my) < (m_SliderImageHeight >> 1));
		
		e.Clear();
	}
	
	//////////////////////////////////////////////////////////////////////////
	private void HandleUnlock(ref Event e)
	{
		e.Clear();
	}
	
	//////////////////////////////////////////////////////////////////////////
	private void HandleTouch(ref Event e)
	{
		if (m_IsLocked)
		{
			int mx = m_xOffset + e.ParamsUint(0);
			int my = GetTrackSize().y/2 - e.ParamsUint(1);
			
			// Guards the division below; a zero horizontal distance aborts this drag step.
			if(!GlobalFunctions.CHECK(mx != 0, "You should change angle detection algorithm"))
				return;
			
			// A touch 50 px above center with mx 50 gives t = 1 and 45 degrees; with maxAngle 30
			// it clamps to 30, giving progress 0.
			float t = (float)my/mx;

			int angle = (int)((System.Math.Atan(t) * 180.0/3.141590118408203));

			CorrectAngle(angle);
		}
		
		e.Clear();
	}
	
	//////////////////////////////////////////////////////////////////////////
	private void CorrectAngle(float angle)
	{
		// Angle is expected to be in range [-maxAngle:+maxAngle]
		if (angle > m_maxAngle)
			angle = m_maxAngle;
		if (angle < -m_maxAngle)
			angle = -m_maxAngle;
		
		angle += m_maxAngle;	// Angle is translated to range [0:2*maxAngle]
		
		float a = 1.0f - angle/(2*m_maxAngle);	// Angle is normalized to [0f:1.0f]
		SetProgress(a);
	}
	
}
