/*
 * Loads resources by id and keeps created image render surfaces in a list cache keyed by id.
 * getResourceData returns a cached surface if one exists and otherwise obtains the resource's data
 * from the app-wide resource manager. releaseResource and flush remove cache entries, and flush
 * also runs on Dispose.
 */
using System;
using com.zenmetor.shared;

public class CDH_ResourceManager
{
  public const int ColorKey_Red = 0;
  public const int ColorKey_Green = 0;
  public const int ColorKey_Blue = 0;

  /// <summary>
  /// Each entry pairs an id with its surface. Lookups scan the list linearly.
  /// </summary>
  private CVector<TImage> m_cache = new CVector<TImage>();

  public CDH_ResourceManager() { }
  public virtual void Dispose()
  {
    flush();
  }

  /// <summary>
  /// The bilinear filtering option is set globally on the graphics helper before loading, so it
  /// applies to whatever is loaded next. A cache hit skips it entirely.
  /// </summary>
  public object getResourceData(string resId,
                                           bool useBilinearFilteringForImage = false)
  {
    ICRenderSurface surface = getFromCache(resId);
    if (surface != null)
      return surface;

    // Set Filtering Option for loading image
    App.DGH().setBilinearFiltering(useBilinearFilteringForImage);

    CArrayInputStream is1 = new CArrayInputStream();
    uint resType = 0;
    switch (resType)
    {
      case 1903811276u:
      case 3071772280u:
      case 3071775839u:
        return createImageSurface(resId, -1);
      default:
        break;
    }

    CResourceManager resManager = CApp.GetResourceManager();

    CResource resource;
    resManager.CreateResource(resId, out resource);

    // Returns null when the resource manager creates no resource for the id.
    if (resource != null)
    {
      return resource.GetData();
    }

    return (null);
  }

  /// <summary>
  /// An id found in the image cache is only removed from the cache. Any other id is released
  /// through the app's resource manager.
  /// </summary>
  public void releaseResource(string resId)
  {
    // Check RenderSurface
    if (releaseImage(resId) == false)
    {
      CResourceManager resManager = CApp.GetResourceManager();
      resManager.ReleaseResource(resId);
    }
  }

  /// <summary>
  /// Surface references are nulled before the list is emptied, so cached entries no longer hold
  /// surfaces.
  /// </summary>
  public void flush()
  {
    for (int i = 0; i < m_cache.Size(); i++)
    {
      m_cache.ElementAt(i).m_surface = null;
    }
    m_cache.RemoveAllElements();
  }

  // ---------------------------------------------------------------------
  //
  // Image Surface RenderSurface Management
  //
  // ---------------------------------------------------------------------	
  private class TImage
  {
    public ICRenderSurface m_surface;
    public string m_id;
    public int m_transform;
  }

  /// <summary>
  /// Removes only the first entry whose id matches and returns false if none does.
  /// </summary>
  private bool releaseImage(string imageId)
  {
    for (int j = 0; j < m_cache.Size(); j++)
    {
      if (m_cache.ElementAt(j).m_id == imageId)
      {
        m_cache.ElementAt(j).m_surface = null;
        m_cache.RemoveElementAt(j);
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// The cache lookup is by id alone, so a cached surface keeps the transform it was created with,
  /// whatever imageTransform is passed later.
  /// </summary>
  private ICRenderSurface createImageSurface(string imageId, int imageTransform = -1)
  {
    ICRenderSurface surface = getFromCache(imageId);
    if (surface != null)
      return surface;

    // Create RenderSurface
    ICGraphics.Abstraction apiAbstraction = ICGraphics.GetInstance().GetDefaultActiveAbstractionLayer();
    surface = ICRenderSurface.CreateInstance(apiAbstraction, ICRenderSurface.Type.Static, ICRenderSurface.Targetability.Colorable);

    CArrayInputStream is1 = new CArrayInputStream();
    uint resType = 3525031026u;

    // Index of the next free parameter slot. The first three slots are fixed, and slots not filled
    // below keep ParamId.Null entries.
    int arraysize = 3;

    ICRenderSurface.Param[] param = new ICRenderSurface.Param[]{
			                new ICRenderSurface.Param(ICRenderSurface.ParamId.Type, resType),
			                new ICRenderSurface.Param(ICRenderSurface.ParamId.DataStream, is1),
			                new ICRenderSurface.Param(ICRenderSurface.ParamId.ColorMipmapQuantity, (int)(1)),
			                new ICRenderSurface.Param(ICRenderSurface.ParamId.Null, null),
			                new ICRenderSurface.Param(ICRenderSurface.ParamId.Null, null),
			                new ICRenderSurface.Param(ICRenderSurface.ParamId.Null, null)
		                };

    // For example, a transform of 2 under DirectX fills slot 3 with ImageTransform and slot 4 with
    // the color key, leaving slot 5 Null. With the default of -1, the color key lands in slot 3
    // instead.
    if (imageTransform >= 0)
    {
      param[arraysize].m_id = ICRenderSurface.ParamId.ImageTransform;
      param[arraysize].m_val = imageTransform;
      arraysize++;
    }

    if (apiAbstraction == ICGraphics.Abstraction.DirectX)
    {
      param[arraysize].m_id = ICRenderSurface.ParamId.ColorTransparentKeyARGB;
      Color_A8R8G8B8 c = new Color_A8R8G8B8(0, 0, 0, 0);
      param[arraysize].m_val = c.color;
      arraysize++;
    }

    surface.Initialize(param);

    // Store to Cache
    TImage img = new TImage();
    img.m_id = imageId;
    img.m_transform = imageTransform;
    img.m_surface = surface;
    // A new surface is cached only after Initialize returns, so later calls with the same id reuse
    // it.
    m_cache.AddElement(img);

    return surface;
  }

  /// <summary>
  /// Returns the first entry that matches by RESID_IS_EQUAL, or null.
  /// </summary>
  private ICRenderSurface getFromCache(string imageId)
  {
    for (int i = 0; i < m_cache.Size(); i++)
    {
      TImage img = m_cache.ElementAt(i);
      if (GlobalFunctions.RESID_IS_EQUAL(img.m_id, imageId))
      {
        return img.m_surface;
      }
    }
    return null;
  }
}
