/*
 * Plays a one-shot level-up animation centred in the window. The constructor loads the VGA or HVGA
 * animation set, depending on App.IsHD, for character 0 and animation type 0. It blocks until
 * loading finishes, then sets up a presenter on animation 0 with looping off. Update advances the
 * presenter by the frame delta, and Paint draws it at the window centre. Dispose unloads the same
 * character and drops both references.
 */
using com.zenmetor.shared;

namespace PXNA
{
    public class CLevelUpAnimWindow : Window
    {
        private SG_Instance         m_pSG_Instance;
        private SG_Presenter        m_pLevelUpAnimPresenter;

        public override void Paint(ref ICGraphics2d g)
        {
            // Draws at half the width and height, so a 480x320 window draws at (240, 160).
            m_pLevelUpAnimPresenter.Draw(Width() / 2, Height() / 2);
        }

        public override void  Update()
        {
 	        m_pLevelUpAnimPresenter.Update(WindowApp.DeltaTimeMS());
        }

        public CLevelUpAnimWindow()
            : base(false)
        {
            m_pSG_Instance = new SG_Instance();
            m_pSG_Instance.Init(App.IsHD() ? "LEVEL_UP_VGA" : "LEVEL_UP_HVGA");

            SG_Instance instance = m_pSG_Instance;
            bool completed;
            int char_id = 0;
            int animType = 0;

            instance.QueueArchetypeCharacter(char_id, animType);

            // Calls LoadQueued in 1000 slices until it returns false. The constructor does not
            // return before loading ends, and the completed flag is not checked.
            do 
            {
            } while( instance.LoadQueued( 1000, out completed ) );

            m_pLevelUpAnimPresenter = new SG_Presenter(char_id, animType);
            m_pLevelUpAnimPresenter.SetSGInstance(instance);
            m_pLevelUpAnimPresenter.SetAnimation(0);

            // don't replay "LEVEL_UP!"
            m_pLevelUpAnimPresenter.SetLoop(false);
        }

        public override void Dispose()
        {
            // Unloads from the instance created in the constructor, using
            // the same character id and animation type that were loaded.
            SG_Instance instance = m_pSG_Instance;

            int char_id = 0;
            int animType = 0;

            instance.DumpArchetypeCharacter(char_id, animType);

            m_pLevelUpAnimPresenter = null;
            m_pSG_Instance = null;

            base.Dispose();
        }
    }
}
