/// <summary>
/// A pressable image button that stacks an inactive and an active image in one container, with the
/// active image hidden until pressed. The text label sits either inside each image (weapon screen)
/// or in a row beneath them. A press shows the active image and a release hides it and passes
/// m_command to WindowApp.HandleTunnelCommand; drags are swallowed. Call SetCommand before the
/// first release, otherwise m_command still holds the uint default 0.
/// </summary>
public	class	CAdColonyButton : Window {	
	ImageWindow m_inactiveImage;
	ImageWindow m_activeImage;
	uint		m_command;
		
	public override void OnPointerEvent(ref Event e)
	{			
		switch(e.m_type)
		{
			case Event.EType.POINTER_DRAGGED:
			{
				e.Clear();
				break;
			}
		
			// Showing the active image over the inactive one gives the pressed look, and clearing
			// the event stops further handling of the press.
			case Event.EType.POINTER_PRESSED:
			{
				m_activeImage.Show();
				e.Clear();
				break;
			}
			// The idle look is restored before the command is tunnelled, so whatever screen the
			// command opens sees the button in its normal state.
			case Event.EType.POINTER_RELEASED:
			{
				m_activeImage.Hide();				

				WindowApp.HandleTunnelCommand(m_command);
				e.Clear();
				break;
			}			
		}
	}
	
	public	CAdColonyButton(string inactiveImageId, string activeImageId, XString text, bool isWeaponScreen, int textSpacingY, int contentSpacingY)
		:base(false) {
		
		// In the weapon layout each image gets its own copy of the label, so the text swaps
		// together with the images; the size is the inactive image plus one font line.
		if(isWeaponScreen)
		{			
			SetInsetSpacing(contentSpacingY, 0, 0, 0);
			
			Window w = new Window(false);			
			
			m_inactiveImage = new ImageWindow();
			m_inactiveImage.SetFillType(ImageWindow.EFillType.FT_SINGLE);
			m_inactiveImage.SetImageById(inactiveImageId);
			w.AddToFront(m_inactiveImage);
			
			m_activeImage = new ImageWindow();
			m_activeImage.SetFillType(ImageWindow.EFillType.FT_SINGLE);
			m_activeImage.SetImageById(activeImageId);
			m_activeImage.Hide();
			w.AddToFront(m_activeImage);			
						
			AddToFront(w);
			
			TextWindow fromText_1 = new TextWindow(text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN));
			fromText_1.SetLayoutType(Window.ELayoutType.LT_ALIGN);
			fromText_1.SetAlign(Window.ALIGN_HOR_CENTER | Window.ALIGN_VEV_BOTTOM);				
			m_inactiveImage.AddToFront(fromText_1);
	
			TextWindow fromText_2 = new TextWindow(text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN));
			fromText_2.SetLayoutType(Window.ELayoutType.LT_ALIGN);
			fromText_2.SetAlign(Window.ALIGN_HOR_CENTER | Window.ALIGN_VEV_BOTTOM);				
			m_activeImage.AddToFront(fromText_2);
				
			int fontHeight = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN).GetFontHeight();
			SetSize(ImageWidth(m_inactiveImage.GetImage()), ImageHeight(m_inactiveImage.GetImage()) + fontHeight);
		}
		else
		{
			SetInsetSpacing(contentSpacingY, 0, 0, 0);
			Window w = new Window(false);			
			
			m_inactiveImage = new ImageWindow();
			m_inactiveImage.SetFillType(ImageWindow.EFillType.FT_SINGLE);
			m_inactiveImage.SetImageById(inactiveImageId);
			w.AddToFront(m_inactiveImage);
			
			m_activeImage = new ImageWindow();
			m_activeImage.SetFillType(ImageWindow.EFillType.FT_SINGLE);
			m_activeImage.SetImageById(activeImageId);
			m_activeImage.Hide();
			w.AddToFront(m_activeImage);						
						
			// The container gets the inactive image's size so the cell layout below reserves room
			// for it in cell (0,0).
			w.SetSize(ImageWidth(m_inactiveImage.GetImage()), ImageHeight(m_inactiveImage.GetImage()));
			
			AddToFront(w, 0, 0);

			TextWindow fromText = new TextWindow(text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN));
			fromText.SetOutsetSpacing(textSpacingY, 0, 0, 0);
			fromText.SetLayoutType(Window.ELayoutType.LT_ALIGN);
			fromText.SetAlign(12);
			// The label goes into cell (0,1) under the images, pushed down by textSpacingY.
			AddToFront(fromText, 0, 1);
			int fontHeight = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN).GetFontHeight();
			// The height adds the font height and a screen-adapting margin on top of the image
			// height.
			SetSize(ImageWidth(m_inactiveImage.GetImage()), ImageHeight(m_inactiveImage.GetImage()) + fontHeight + (int)new SScreenAdaptingConstant(60,120,120));
		}		
	}
	
	/// <summary>
	/// The stored value is read only when a release reaches OnPointerEvent.
	/// </summary>
	public void SetCommand(uint command){
		m_command = command;
	}
}
