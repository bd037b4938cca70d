/*
 * Moves a point in fixed-point 2D coordinates toward a target, either at a set speed or over a set
 * time, and can keep it inside a rectangle. A caller picks a mode with setTargetAndSpeed, setSpeed
 * or setTargetAndTime, then calls update each tick with the elapsed milliseconds. update reads
 * isTargetReached, moves by a per-tick offset, then clamps through correctPositionByConstraints,
 * which stops the entity and calls onConstraintReached when a side is hit. Float overloads and
 * constraint setters convert through Fixed.toFixed, while GetX and GetY truncate back to whole
 * units.
 */
using System;
using com.zenmetor.shared;

namespace ContractKillers
{
	/**
	* Описывает объект, который может двигаться 
	*/
	public class MovingEntity
	{
		/// <summary>
		/// UNDEFINED is the mode after construction; update does nothing until a setter picks speed
		/// or time.
		/// </summary>
		public enum target_reach_type_t
		{
			TARGET_REACH_UNDEFINED	= -1,
			TARGET_REACH_BY_TIME	= 0,
			TARGET_REACH_BY_SPEED	= 1
		};
		
		/// <summary>
		/// Bit flags, one per side of the box: TOP 1, RIGHT 2, BOTTOM 4, LEFT 8; all four together
		/// give 15.
		/// </summary>
		public enum CONSTRAINTS
		{
			CONSTRAINTS_FREE		= 0,
			CONSTRAINTS_TOP			= (1 << 0),
			CONSTRAINTS_RIGHT		= (1 << 1),
			CONSTRAINTS_BOTTOM		= (1 << 2),
			CONSTRAINTS_LEFT		= (1 << 3)
		};
		
		/// <summary>
		/// Position, start, end and box fields hold fixed-point values; speeds are fixed-point
		/// units per second.
		/// </summary>
		private int	m_posX;
		private int m_posY;
		private int	m_startX;
		private int m_startY;
		private int	m_endX;
		private int m_endY;
		private int m_minX;
		private int m_minY;
		private int m_maxX;
		private int m_maxY;
		private int m_speedX;
		private int m_speedY;
		/// <summary>
		/// m_timeToReach and m_timeElapsed are milliseconds and matter only in time mode.
		/// </summary>
		private int	m_timeToReach;
		private int m_timeElapsed;
		/// <summary>
		/// A CONSTRAINTS bit mask; zero means no box.
		/// </summary>
		private int m_contraintsType;
		private target_reach_type_t m_targetReachType;

		//
		//
		//
		public MovingEntity()
		{
			m_contraintsType = (int)CONSTRAINTS.CONSTRAINTS_FREE;
			m_targetReachType = target_reach_type_t.TARGET_REACH_UNDEFINED;
			setPosition(0, 0);
		} //MovingEntity()

		public virtual void Dispose()
		{
		} //Dispose

		//
		//
		//
		public Boolean isTargetReached()
		{
			Boolean reached;
			// Without constraints a timed move counts as reached once the position matches the end;
			// otherwise once the position passes the end along any axis that has a nonzero speed.
			if(m_contraintsType == (int)CONSTRAINTS.CONSTRAINTS_FREE) {
				// In speed mode an axis with zero speed never counts, so with both speeds zero the
				// target is never reported reached. Example: a positive speedX with the position
				// past endX counts even while Y still lags.
				if(m_targetReachType == target_reach_type_t.TARGET_REACH_BY_TIME)
					reached = (m_posX == m_endX && m_posY == m_endY);
				else
				reached =	(m_speedX > 0 ? (m_posX >= m_endX) : false) ||
							(m_speedX < 0 ? (m_posX <= m_endX) : false) ||
							(m_speedY > 0 ? (m_posY >= m_endY) : false) ||
							(m_speedY < 0 ? (m_posY <= m_endY) : false);
			} else {
				// With any constraint set, a position outside the box also counts as reached.
				reached = (m_posX == m_endX && m_posY == m_endY)
					      || !checkConstraints();
			}
			return reached;
		} //isTargetReached
		

		// Задать новую точку цели, с учетом того, чтобы движение осуществлялось с заданной скоростью
		public void setTargetAndSpeed(int x, int y, int speed)
		{
			m_targetReachType	= target_reach_type_t.TARGET_REACH_BY_SPEED;
			m_endX = x;
			m_endY = y;
			m_startX = m_posX;
			m_startY = m_posY;
			
			int dx = m_endX - m_startX;
			int dy = m_endY - m_startY;

			// When the target equals the current position the previous speeds are kept.
			if((dx | dy) != 0)
			{
				// The delta is scaled so its length equals speed: inv_len is speed over length.
				// Example in fixed units: dx 3, dy 4 and speed 10 give length 5, inv_len 2 and
				// speeds 6 and 8.
				int	inv_len = Fixed.div(speed, Fixed.sqrt(Fixed.pow2(dx) + Fixed.pow2(dy)));
				m_speedX = Fixed.mul(dx, inv_len);
				m_speedY = Fixed.mul(dy, inv_len);
			}
		} //setTargetAndSpeed

		public void setTargetAndSpeed(float x, float y, float speed)
		{
			setTargetAndSpeed(Fixed.toFixed(x), Fixed.toFixed(y), Fixed.toFixed(speed));
		} //setTargetAndSpeed

		//
		//
		//
		public void setTargetAndTime(int x, int y, int timeMS)
		{
			m_targetReachType	= target_reach_type_t.TARGET_REACH_BY_TIME;
			// Elapsed time is cleared and the start is taken from the current position, so the
			// interpolation runs from here to (x, y) over timeMS.
			m_timeToReach		= timeMS;
			m_endX				= x;
			m_endY				= y;
			m_startX			= m_posX;
			m_startY			= m_posY;
			m_timeElapsed		= 0;
		} //setTargetAndTime
		//
		//
		//
		public void restart()
		{
			// Speed mode keeps its speeds, so restarting only moves the point back to the start.
			if(m_targetReachType == target_reach_type_t.TARGET_REACH_BY_TIME)
				m_timeElapsed = 0;
			m_posX = m_startX;
			m_posY = m_startY;
		} //restart
		//
		//
		//
		public void flipDirection()
		{
			switch(m_targetReachType)
			{
			case target_reach_type_t.TARGET_REACH_BY_SPEED:
				m_speedX		= -m_speedX;
				m_speedY		= -m_speedY;
				break;
			case target_reach_type_t.TARGET_REACH_BY_TIME:
				// Mirroring the elapsed time keeps the point in place after start and end swap: at
				// 300 of 1000 ms it becomes 700 ms from the old end, the same spot.
				m_timeElapsed	= m_timeToReach - m_timeElapsed;
				break;
			}
			
			int temp		= m_startX;
			m_startX		= m_endX;
			m_endX			= temp;
			
			temp			= m_startY;
			m_startY		= m_endY;
			m_endY			= temp;
		} //flipDirection

		//
		//
		//
		public void setSpeed(int dx, int dy)
		{
			// Switches to speed mode without touching the end point, so isTargetReached still
			// compares against the last target.
			m_targetReachType	= target_reach_type_t.TARGET_REACH_BY_SPEED;
			m_speedX			= dx;
			m_speedY			= dy;
		} //setSpeed
		//
		//
		//
		public void setSpeed(float dx, float dy)
		{
			m_targetReachType	= target_reach_type_t.TARGET_REACH_BY_SPEED;
			m_speedX			= Fixed.toFixed(dx);
			m_speedY			= Fixed.toFixed(dy);
		} //setSpeed
		//
		//
		//
		public void getSpeed(ref int dx, ref int dy)
		{
			switch(m_targetReachType)
			{
			case target_reach_type_t.TARGET_REACH_BY_SPEED:
				dx = m_speedX;
				dy = m_speedY;
				break;
			case target_reach_type_t.TARGET_REACH_BY_TIME:
				{
					// Time mode has no stored speed; the result is the gap from the current
					// position to where the timed path puts the point at the current elapsed time.
					int param	= Fixed.div(m_timeElapsed, m_timeToReach);
					dx			= Fixed.mul(m_endX - m_startX, param) - m_posX + m_startX;
					dy			= Fixed.mul(m_endY - m_startY, param) - m_posY + m_startY;
				}
				break;
			}
		} //getSpeed

		public void setPosition(int x, int y, Boolean clearTarget=false)
		{
			// The start is reset and elapsed time cleared too, so a timed move in progress
			// restarts from the new point; clearTarget also moves the end there.
			m_posX		= m_startX	= x;
			m_posY		= m_startY	= y;
			
			if(clearTarget)
			{
				m_endX		= x;
				m_endY		= y;
			}

			m_timeElapsed	= 0;
		} //setPosition
		
		public void setPosition(float x, float y, Boolean clearTarget=false)
		{
			setPosition(Fixed.toFixed(x), Fixed.toFixed(y), clearTarget);
		} //setPosition

		//
		//
		//
		public void move(int dx, int dy, bool clearTarget=false)
		{
			// The offset is added in fixed units through setPosition, which applies no
			// constraints.
			setPosition(m_posX+dx, m_posY+dy, clearTarget);
		} //move

		public void move(float dx, float dy, Boolean clearTarget=false)
		{
			move(Fixed.toFixed(dx), Fixed.toFixed(dy), clearTarget);
		} //move
		//
		//
		//
		public void stop()
		{
			// Putting the end on the current position makes isTargetReached true in time mode and,
			// in speed mode, on any axis with nonzero speed, so update stops moving.
			move(0, 0, true);
		} //stop
	

		public int GetElapsedTimeMS()
		{
			return m_timeElapsed;
		}
		
		public int GetTimeMS()
		{
			return m_timeToReach;
		}


		//позиция по X объекта
		public int GetX()
		{
			// Fixed.trunc drops the fraction; FGetX and FGetY return the raw fixed value.
			return Fixed.trunc(m_posX);
		}
		//позиция по Y объекта
		public int GetY()
		{
			return Fixed.trunc(m_posY);
		}
		//позиция по X объекта
		public int FGetX()
		{
			return m_posX;
		}
		//позиция по Y объекта
		public int FGetY()
		{
				return m_posY;
		}

		//позиция по X цели
		public int GetTargetX()
		{
			return Fixed.trunc(m_endX);
		}
		//позиция по Y цели
		public int GetTargetY()
		{
			return Fixed.trunc(m_endY);
		}
		//позиция по X цели
		public int FGetTargetX()
		{
			return m_endX;
		}
		//позиция по Y цели
		public int FGetTargetY()
		{
			return m_endY;
		}
		
		//
		public virtual void onConstraintReached(int constraintsMask)
		{
		}

		//
		//
		//
		public void setConstraints(int minX, int minY, int maxX, int maxY)
		{
			// The arguments are whole units converted to fixed; all four sides are enabled.
			m_contraintsType = (int)CONSTRAINTS.CONSTRAINTS_TOP | (int)CONSTRAINTS.CONSTRAINTS_RIGHT | (int)CONSTRAINTS.CONSTRAINTS_BOTTOM | (int)CONSTRAINTS.CONSTRAINTS_LEFT;
			m_minX		= Fixed.toFixed(minX);
			m_minY		= Fixed.toFixed(minY);
			m_maxX		= Fixed.toFixed(maxX);
			m_maxY		= Fixed.toFixed(maxY);
		}
		
		public void setConstraints(CRectangle constrs)
		{
			m_contraintsType = (int)CONSTRAINTS.CONSTRAINTS_TOP | (int)CONSTRAINTS.CONSTRAINTS_RIGHT | (int)CONSTRAINTS.CONSTRAINTS_BOTTOM | (int)CONSTRAINTS.CONSTRAINTS_LEFT;
			m_minX		= Fixed.toFixed(constrs.GetLeft());
			m_minY		= Fixed.toFixed(constrs.GetTop());
			m_maxX		= Fixed.toFixed(constrs.GetRight());
			m_maxY		= Fixed.toFixed(constrs.GetBottom());
		} //setConstraints
		//
		//
		//
		public void setConstraintsHorizontal(int minX, int maxX, Boolean blendConstraints=false)
		{
			// Without blendConstraints the mask becomes LEFT | RIGHT only, so vertical limits stop
			// applying; with it the horizontal bits are added to the current mask.
			m_contraintsType = (blendConstraints ? m_contraintsType : (int)CONSTRAINTS.CONSTRAINTS_FREE) | (int)CONSTRAINTS.CONSTRAINTS_LEFT | (int)CONSTRAINTS.CONSTRAINTS_RIGHT;
			m_minX		= Fixed.toFixed(minX);
			m_maxX		= Fixed.toFixed(maxX);
		} //setConstraintsHorizontal
		//
		//
		//
		public void setConstraintsVertical(int minY, int maxY, Boolean blendConstraints=false)
		{
			m_contraintsType = (blendConstraints ? m_contraintsType : (int)CONSTRAINTS.CONSTRAINTS_FREE) | (int)CONSTRAINTS.CONSTRAINTS_TOP | (int)CONSTRAINTS.CONSTRAINTS_BOTTOM;
			m_minY		= Fixed.toFixed(minY);
			m_maxY		= Fixed.toFixed(maxY);
		} //setConstraintsVertical
		//
		//
		//
		public void clearConstraints()
		{
			m_contraintsType = (int)CONSTRAINTS.CONSTRAINTS_FREE;
		}//clearConstraints
		
		// Обновить состояние оюъекта
		public virtual void update(int timeMS)
		{
		  
			// Состояние бездействия, тригеры не требуются
			if(m_targetReachType == target_reach_type_t.TARGET_REACH_UNDEFINED)
				return;
			
			// Вычисляем смещение
			int offsetX = 0;
			int offsetY = 0;

			// Достигли цели?
			Boolean targetReached = isTargetReached();
		  
			switch(m_targetReachType) {			  
			case target_reach_type_t.TARGET_REACH_BY_SPEED:
				{
					if (!targetReached) 
					{
						// Speed is per second, so the offset is speed times milliseconds over
						// 1000; example: speed 2000 and 50 ms give 100.
						offsetX = m_speedX*timeMS/1000;
		  	
						offsetY = m_speedY*timeMS/1000;
						
						int diffX = m_endX - m_posX;
						int diffY = m_endY - m_posY;
						// Each axis is clamped to the remaining distance so a step never
						// overshoots the end.
						if (CMath.Abs(offsetX) > CMath.Abs(diffX)) 
							offsetX = diffX;
						if (CMath.Abs(offsetY) > CMath.Abs(diffY)) 
							offsetY = diffY;		
					}
					break;
				}
			case target_reach_type_t.TARGET_REACH_BY_TIME:
				{
					if (!targetReached)
					{
						m_timeElapsed += timeMS;
						// Past the duration the elapsed time is pinned and the point snaps exactly
						// onto the end, which the equality test of time mode needs.
						if(m_timeElapsed>m_timeToReach) 
						{
							m_timeElapsed = m_timeToReach;
							offsetX = m_endX - m_posX;
							offsetY = m_endY - m_posY;
						}
						else 
						{
							// param is elapsed over duration as a fixed fraction; the offset
							// brings the point to start plus that fraction of the trip.
							int param = Fixed.div(m_timeElapsed, m_timeToReach);
							offsetX = Fixed.mul(m_endX - m_startX, param) - m_posX + m_startX;
							offsetY = Fixed.mul(m_endY - m_startY, param) - m_posY + m_startY;
						}
					}
					break;
				}
			}
			
			// Смещаем
			if(offsetX!=0 || offsetY!=0)
			{
				m_posX += offsetX;
				m_posY += offsetY;
				// Clamping runs only after an actual move, and may stop the entity and fire
				// onConstraintReached.
				correctPositionByConstraints();
			}
		} //update

		//
		//
		//
		public Boolean checkConstraints(int x, int y)
		{
			if(m_contraintsType != (int)CONSTRAINTS.CONSTRAINTS_FREE) 
			{
				// Each side is tested only when its bit is set; x and y are fixed-point.
				if(((m_contraintsType & (int)CONSTRAINTS.CONSTRAINTS_LEFT) != 0 ? x >= m_minX : true) &&
				   ((m_contraintsType & (int)CONSTRAINTS.CONSTRAINTS_RIGHT) != 0 ? x <= m_maxX : true) &&
				   ((m_contraintsType & (int)CONSTRAINTS.CONSTRAINTS_TOP) != 0 ? y >= m_minY : true) &&
				   ((m_contraintsType & (int)CONSTRAINTS.CONSTRAINTS_BOTTOM) != 0 ? y <= m_maxY : true))
				   return true;
				else
					return false;
			}
			else
				return true;
		} //checkConstraints
		//
		//
		//
		public void correctPositionByConstraints(ref int x, ref int y)
		{
			// Clamps the given coordinates only; unlike the private overload it neither stops the
			// entity nor fires onConstraintReached.
			if(m_contraintsType != (int)CONSTRAINTS.CONSTRAINTS_FREE) 
			{
				if((m_contraintsType & (int)CONSTRAINTS.CONSTRAINTS_LEFT) != 0 && x < m_minX)
					x = m_minX;
			  
				if((m_contraintsType & (int)CONSTRAINTS.CONSTRAINTS_RIGHT) != 0 && x > m_maxX) 
					x = m_maxX;
			  
				if((m_contraintsType & (int)CONSTRAINTS.CONSTRAINTS_TOP) != 0 && y < m_minY)
					y = m_minY;
			  
				if((m_contraintsType & (int)CONSTRAINTS.CONSTRAINTS_BOTTOM) != 0 && y > m_maxY) 
					y = m_maxY;
			}
		} //correctPositionByConstraints

		private Boolean checkConstraints()
		{
			return checkConstraints(m_posX, m_posY);
		} //checkConstraints

		//
		//
		//
		private void correctPositionByConstraints()
		{
			if(m_contraintsType != (int)CONSTRAINTS.CONSTRAINTS_FREE) 
			{
				int collidedContraints = 0;
			  
				if((m_contraintsType & (int)CONSTRAINTS.CONSTRAINTS_LEFT) != 0 && m_posX < m_minX)
				{
					m_posX = m_minX;
					// The end point is pulled inside too, so the target stays within the box.
					if(m_endX<m_minX)
						m_endX = m_minX;
					collidedContraints |= (int)CONSTRAINTS.CONSTRAINTS_LEFT;
				}
			  
				if((m_contraintsType & (int)CONSTRAINTS.CONSTRAINTS_RIGHT) != 0 && m_posX > m_maxX) 
				{
					m_posX = m_maxX;
					if(m_endX>m_maxX)
						m_endX = m_maxX;
					collidedContraints |= (int)CONSTRAINTS.CONSTRAINTS_RIGHT;
				}
			  
				if((m_contraintsType & (int)CONSTRAINTS.CONSTRAINTS_TOP) != 0 && m_posY < m_minY) 
				{
					m_posY = m_minY;
					if(m_endY<m_minY)
						m_endY = m_minY;
					collidedContraints |= (int)CONSTRAINTS.CONSTRAINTS_TOP;
				}
			  
				if((m_contraintsType & (int)CONSTRAINTS.CONSTRAINTS_BOTTOM) != 0 && m_posY > m_maxY) 
				{
					m_posY = m_maxY;
					if(m_endY>m_maxY)
						m_endY = m_maxY;
					collidedContraints |= (int)CONSTRAINTS.CONSTRAINTS_BOTTOM;
				}
			  
				// stop puts the end on the clamped position, so the next isTargetReached is true;
				// the callback gets the mask of every side hit this step, e.g. LEFT and TOP
				// together give 9.
				if(collidedContraints != 0)
				{
					stop();
					onConstraintReached(collidedContraints);
				}
			}
		} //correctPositionByConstraints

	} //MovingEntity


} // Namespace ContractKillers
