/*
 * Shows a full-screen loading window that builds a GPS map one step per Update while a random
 * background, a tip and a progress bar are displayed. The first update only lets the windows
 * settle. Later updates first drain the map's prefetched-manager resources, then load one tile
 * image for each tile entry of the map description XML, and finally raise the map-init tunnel
 * command. On the update after that the window interrupts itself, and the percentage shown is
 * finished steps over total steps.
 */
using com.zenmetor.shared;
using com.zenmetor.ContractKillers;

public class CLoadingGPSMap : Window
{
    private enum eGameMessage : uint { MSG_GPS_MAP_INIT = 1806350522u }    // nothing takes this command yet
    private XDictionary m_xml = new XDictionary();
    private XString m_bgResourceId = new XString();

    private DRADARIA_GPSMap m_pMap;

    private XDictionary m_pMapRootNode;
    private XDictionary m_pMapPatchNode;
    private int m_mapPatchNodeIndex;

    private int m_loadedStepCount;
    private int m_totalLoadStepCount;

    private CDH_LoadingBarWidget m_pLoadingBar;

    private bool m_bIsLoadingFinished;

    private bool m_bIsFirstUpdate;

    public CLoadingGPSMap(DRADARIA_GPSMap pMap)
        : base(false)
    {
        m_pMap = pMap;
        m_pMapPatchNode = null;
        m_loadedStepCount = 0;
        m_bIsLoadingFinished = false;
        m_bIsFirstUpdate = true;

        if (!GlobalFunctions.CHECK(m_pMap != null, "Invalid map pointer"))
        {
            return;
        }
        int nTilesCount = m_pMap.GetTilesCount();
        GlobalFunctions.ASSERT((nTilesCount > 0), "Something wrong. Tile count have to be more than zero");
        int nPrefetchedManagerCount = m_pMap.GetPrefetchedManagerCount();
        int nOtherLoadCount = 1;
        // Example: 12 tiles and 3 prefetched managers give 16 steps, the extra one being the final
        // step that sets the finished flag.
        m_totalLoadStepCount = nTilesCount + nPrefetchedManagerCount + nOtherLoadCount;

        // notify the game that it is going out of play 
        if( App.DGH().getCSwerveGame() != null)
        {
            App.DGH().getCSwerveGame().onStartClosing();
        }
    }

    public override void Dispose()
    {
        CResourceManager resourceManager = CApp.GetResourceManager();
        resourceManager.ReleaseResource("SUR_TITLE");
        // Releases the title resource and the background surface created in InitGraphicElements.
        App.SurfaceManager().ReleaseSurface(m_bgResourceId.ToChar());

        base.Dispose();
    }

    public override void OnPointerPressed(ref Event e)
    {
        // Pointer events are consumed here so nothing behind the loading screen reacts while it is
        // shown.
        e.Clear();
    }

    public override void OnPointerDragged(ref Event e)
    {
        e.Clear();
    }

    public override void OnPointerReleased(ref Event e)
    {
        e.Clear();
    }

    public override void Init()
    {
        // The XML has to be read before the first loading step, because UpdateLoading walks the
        // tile entries starting from index 0.
        InitXMLFile();
        InitGraphicElements();

        // tip
        CFont pFont;
        pFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
        if (!GlobalFunctions.CHECK(pFont != null, "Invalid font pointer"))
        {
            return;
        }
        CTip tTip = App.TipManager().GetRandomTip();
        if (!GlobalFunctions.CHECK(tTip != null, "Ivalid tip pointer"))
        {
            return;
        }

        WindowTransparent wTipsWidget = new WindowTransparent();
        wTipsWidget.SetAlign(34);
        wTipsWidget.SetPercentWidth(50, 0, 0);

        TextWindow tTextWindow = new TextWindow();
        tTextWindow.SetText(tTip.GetDesc(), pFont);
        tTextWindow.SetAlign(36);
        tTextWindow.SetPercentWidth(100, 0, 0);
        tTextWindow.SetPercentHeight(100, 0, 0);
        wTipsWidget.AddToFront(tTextWindow);

        AddToFront(wTipsWidget);

    }

    public override void Update()
    {
        UpdateLoading();
        UpdatePercent();
    }

    private void InitXMLFile()
    {
        XString p_xmlPath = (XString)App.RM().getFilename("GPS_MAP_DESCRIPTION");
        XDictionary pDict = DataLoader.Instance.LoadDictFromTextFile(p_xmlPath.ToString(), "maps");
        GlobalFunctions.ASSERT(pDict != null, "Can't load map description xml file");

        m_pMapRootNode = pDict.Dict("map");
        GlobalFunctions.ASSERT(m_pMapRootNode != null, "Can't find <map> element");

        m_mapPatchNodeIndex = 0;

        // Holds the first tile entry; if it is null, loading finishes right after the prefetched
        // resources.
        m_pMapPatchNode = m_pMapRootNode.GetListItem("tile", m_mapPatchNodeIndex);
    }

    private void InitGraphicElements()
    {
        ImageWindow imageWindow = new ImageWindow();

        m_bgResourceId = (XString)App.DGH().GetRandomBackgroundResId();

        // The background surface is created while surface index 3 is pushed, and the previous
        // index is restored right after.
        App.SurfaceManager().PushIndex(3);
        ICRenderSurface imageSurface = App.SurfaceManager().CreateSurface(m_bgResourceId.ToChar(), true);
        App.SurfaceManager().PopIndex();

        imageWindow.SetImage(imageSurface);
        imageWindow.SetAlign(36);
        imageWindow.SetScale(App.GetFullScreenScaleX(imageSurface), App.GetFullScreenScaleY(imageSurface));
        AddToFront(imageWindow);

        m_pLoadingBar = new CDH_LoadingBarWidget();
        m_pLoadingBar.setPercent(0);
        AddToFront(m_pLoadingBar);
    }

    private void UpdateLoading()
    {
        if (m_bIsFirstUpdate)
        {
            // first update always for initializing windows and Vase Code
            // not for loading
            m_bIsFirstUpdate = false;
            return;
        }

        if (m_bIsLoadingFinished)
        {
            SetInterrupt(1);
            return;
        }


        // Menu music starts once at most one step is left, and it is not restarted if it is
        // already playing.
        if (m_totalLoadStepCount - m_loadedStepCount <= 1)
        {
            if (!App.SoundManager().IsPlaying("IDM_MENU_MUSIC"))
            {
                App.SoundManager().PlayMusic("IDM_MENU_MUSIC", true, false);
            }
        }

        if (!GlobalFunctions.CHECK(m_pMap != null, "Invalid map pointer"))
        {
            return;
        }
        // Each call that returns true counts as one step and ends this update, so tiles are loaded
        // only after it returns false.
        if (m_pMap.LoadPrefetchedManagerResource())
        {
            ++m_loadedStepCount;
            return;
        }

        // Running out of tile entries is the last step; the flag set here makes the next update
        // interrupt the window.
        if (m_pMapPatchNode == null)
        {
            m_bIsLoadingFinished = true;
            ++m_loadedStepCount;

            WindowApp.HandleTunnelCommand((uint)eGameMessage.MSG_GPS_MAP_INIT, null, null, null);

            return;
        }

        XString mapPath = CXmlHelper.GetAttributeValue(m_pMapPatchNode, "path");
        XString resId = (XString)App.RM().getResourceID(mapPath.ToString());
        ICRenderSurface imageSurface = App.SurfaceManager().CreateSurfaceFromPath(mapPath.ToString(), resId.ToString(), false);

        m_pMap.AddMapPatch(imageSurface);

        // When this lookup yields no entry, the next update stops at the null check above.
        m_pMapPatchNode = m_pMapRootNode.GetListItem("tile", ++m_mapPatchNodeIndex);
        ++m_loadedStepCount;
    }

    private void UpdatePercent()
    {
        // Integer division rounds down: 5 of 16 steps shows 31 percent.
        int nPercent = m_loadedStepCount * 100 / m_totalLoadStepCount;
        if (m_pLoadingBar != null)
        {
            m_pLoadingBar.setPercent(nPercent);
        }
    }

}
