/*
 * Pauses game time while this notice is open and restores normal speed when either button closes
 * it.
 */
using DorreVan;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

class CServerGiftNotifierDialog : CDialogWindow
{
    public CServerGiftNotifierDialog()
        : base(true)
	{
        App.SetTimeSpeed(0);
	}
	
	public override void OnCommand(ref Event e)
	{
		base.OnCommand(ref e);
		
		uint cmd = e.m_cmd;
		switch (cmd)
		{
			case EvCmd.REP_BUTTON0:
			case EvCmd.REP_BUTTON1:
			App.SetTimeSpeed(1);
			e.Clear();
			Close();
			break;
		}
	}
}
