/*
 * Builds one guild-member row. A container sized by its content holds the member's name in column
 * 0 and the level text in column 1 of row 0. Both constructors build the row through
 * CreateUserInterface. The constructor that takes a client id does not use the id and fills the
 * row with fixed name and level values.
 */
using com.zenmetor.shared;

namespace PXNA
{
    public class CGuildMemberWindow : Window
    {
        void CreateUserInterface(XString name, int level)
        {
            Window btnMemberInfoW = new Window(false);
            btnMemberInfoW.SetHeightByContent(0, 0);
            AddToFront(btnMemberInfoW);

            Window userNameW = CreateNameWindow(name);
            btnMemberInfoW.AddToFront(userNameW, /*row*/ 0, /*col*/ 0);

            Window userLevelW = CreateLevelWindow(level);
            btnMemberInfoW.AddToFront(userLevelW, /*row*/ 0, /*col*/ 1);
        }


        Window CreateNameWindow(XString name)
        {
            Window mainW = new Window(false);
            mainW.SetHeightByContent(0, 0);

            TextWindow nameW = new TextWindow(name, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));

            mainW.AddToFront(nameW);

            return mainW;
        }

        Window CreateLevelWindow(int level)
        {
            Window levelFrameW = new Window(false);
            levelFrameW.SetHeightByContent(0, 0);

            // The level text is the resource string, a space and the number, so level 12 becomes
            // "<IDS_DIALOG_LEVEL text> 12".
            TextWindow levelW = new TextWindow((XString)string.Format(Window.ResString("IDS_DIALOG_LEVEL") + " {0}", level),
                CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));

            levelFrameW.AddToFront(levelW);

            return levelFrameW;
        }

        public CGuildMemberWindow(int gsClientId)
            : base(false)
        {
            //for testing
            CreateUserInterface("trolololo", 777);
        }

        public CGuildMemberWindow(XString name, int level)
            : base(false)
        {
            CreateUserInterface(name, level);
        }
    }
}
