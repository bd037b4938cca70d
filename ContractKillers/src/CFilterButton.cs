/*
 * Builds a button from a caption and an image, and draws it at half opacity while a check supplied
 * by the caller says its filter is off. The constructor stores that check, and Paint asks it on
 * every paint. Paint passes the filter number, which it reads from the button's first command
 * parameter.
 */
using System;
using System.Threading;
using com.zenmetor.shared;

public class CFilterButton : CImageButton
{
	public delegate bool IsFilderEnabled(int filter);

	private IsFilderEnabled isEnabledHandler;

	private event IsFilderEnabled isEnabled
	{
		add
		{
			// The handler is combined, then compare-exchange retries until no other thread has
			// changed the field in between, so concurrent adds are not lost.
			IsFilderEnabled current = this.isEnabledHandler;
			IsFilderEnabled previous;
			do
			{
				previous = current;
				IsFilderEnabled combined = (IsFilderEnabled)Delegate.Combine(previous, value);
				current = Interlocked.CompareExchange(ref this.isEnabledHandler, combined, previous);
			}
			while (current != previous);
		}
		remove
		{
			// Removal follows the same retry loop as add, so a concurrent add or remove cannot
			// overwrite this one.
			IsFilderEnabled current = this.isEnabledHandler;
			IsFilderEnabled previous;
			do
			{
				previous = current;
				IsFilderEnabled reduced = (IsFilderEnabled)Delegate.Remove(previous, value);
				current = Interlocked.CompareExchange(ref this.isEnabledHandler, reduced, previous);
			}
			while (current != previous);
		}
	}

	public CFilterButton(XString caption, string imageId, IsFilderEnabled enabled)
	{
		this.isEnabledHandler = enabled;
		TextWindow textWindow = new TextWindow(caption, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
		textWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		textWindow.SetAlign(36);
		base.AddToFront(textWindow, 0, 0);
		ImageWindow imageWindow = new ImageWindow();
		imageWindow.SetFillType(ImageWindow.EFillType.FT_SINGLE);
		imageWindow.SetImageById(imageId);
		base.AddToFront(imageWindow, 0, 1);
	}

	public override void Paint(ref ICGraphics2d g)
	{
		this.GetCommand();
		// Parameter 0 is cast to int and used as the filter; a true answer gives opacity 1, a
		// false one gives 0.5.
		int obj = (int)this.GetCommandParam(0u);
		if (this.isEnabledHandler(obj))
		{
			this.m_opacity = 1f;
		}
		else
		{
			this.m_opacity = 0.5f;
		}
	}

	public override void Update()
	{
	}
}
