using com.zenmetor.m3g;
using com.zenmetor.shared;

namespace ContractKillers
{
	/// <summary>
	/// Base cursor that moves as a MovingEntity; input and drawing are passed to the subclass only
	/// while it is visible.
	/// </summary>
	public abstract class DGCursor : MovingEntity
	{
		private CDH_Accelerometer m_accelerometer	= null;
		private float			m__acc_prev_x;
		private float			m__acc_prev_y;
		private bool			m_is_visible;
		
		//
		//
		//
		public abstract int GetAimX();
		
		public abstract int GetAimY();
		
		public abstract void onWeaponSwitch();

		public abstract void onFire();
		
		public abstract void onPointerMove(int x, int y, int dx, int dy);

		public abstract void onPointerBreak();

		public abstract void onPointerPressed(int x, int y);

		public abstract void onPointerReleased();

		public abstract void DrawImpl();
		
		public abstract void UpdateImpl(int timeElapsedMS);
		
		public abstract void InitImpl();
		
		public abstract void DeInitImpl();
		
		//
		//
		//
		public DGCursor()
		{
			m_is_visible = true;

			m_accelerometer = new CDH_Accelerometer();

			m__acc_prev_x = m__acc_prev_y = 0;
		} //DGCursor
		
		public override void Dispose()
		{
			m_accelerometer = null;
			base.Dispose();
		} //Dispose
		//
		//
		//
		public void Hide()
		{
			m_is_visible = false;
			// Hiding also releases the pointer so no press is left active.
			onPointerReleased();
		} //Hide
		
		//
		//
		//
		public bool IsVisible()
		{
			return m_is_visible;
		} //IsVisible
		
		//
		//
		//
		public void Show()
		{
			m_is_visible = true;
		} //Show
		
		//
		//
		//
		public override void update(int timeElapsedMS)
		{
			if(IsVisible()) {
				base.update(timeElapsedMS);
				
				// только если включена
				if(App.Settings().IsAccelerationEnabled())
				{
					m_accelerometer.update(timeElapsedMS);
				}

				UpdateImpl(timeElapsedMS);
			}
		} //update
		//
		//
		//
		public void draw()
		{
			if(IsVisible())
				DrawImpl();
		} //draw
		//
		//
		//
		public void PointerPressed(int x, int y)
		{
			if(IsVisible())
				onPointerPressed(x, y);
		} //PointerPressed
		//
		//
		//
		public void PointerReleased()
		{
			if(IsVisible())
				onPointerReleased();
		} //PointerReleased
		//
		//
		//
		public void PointerMove(int x, int y, int dx, int dy)
		{
			if(IsVisible()) {

				// Если акселерация включена - сдвиг пальца увеличивается на сдвиг телефона
				if(App.Settings().IsAccelerationEnabled()) {
					float accFixPosX	= m_accelerometer.getPosX();
					float accFixPosY	= m_accelerometer.getPosY();
					// The device movement since the last pointer event is added to the finger
					// delta, in the same units as the other branch.
					onPointerMove(x, y, dx + (int)(accFixPosX - m__acc_prev_x), dy + (int)(accFixPosY - m__acc_prev_y));
			
					// Stored so the next event adds only the new change.
					m__acc_prev_x = accFixPosX;
					m__acc_prev_y = accFixPosY;
				} else {
					onPointerMove(x, y, dx, dy);
				}

			}
		} //PointerMove
		//
		//
		//
		public void PointerBreak()
		{
			// This runs even while the cursor is hidden, unlike the other pointer handlers.
			onPointerBreak();
		} //PointerBreak
		//
		//
		//
		public void Fire()
		{
			// don't allow shoot in cover
			if ( App.DGH().getCSwerveGame().IsInCover() )
			    return;

			if(IsVisible())
				onFire();
		} //Fire

		public virtual int GetTagX()
		{
			return GetAimX();
		}
		//
		//
		//
		public virtual int GetTagY()
		{
			return GetAimY();
		}// GetTagY

		//
		//
		//
		public void Init()
		{
			// Сброс всех позиций
			onPointerBreak();
			InitImpl();
		} //Init

		//
		//
		//
		public void DeInit()
		{
			DeInitImpl();
		} //DeInit
		public virtual void ShowCross(bool show)
		{
		}

		//----------------------------------------------------------------------
		// for  processing native event from accelometer event
		public void processAccelerometerEvent(uint param1, uint param2)
		{
			if ( IsVisible() && App.Settings().IsAccelerationEnabled())
			{
				m_accelerometer.processAccelerationEvent(param1, param2);
			}
		} //processAccelerometerEvent

	} //Class DGCursor



} // Namespace ContractKillers
