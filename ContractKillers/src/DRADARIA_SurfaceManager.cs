/*
 * Loads images into render surfaces and keeps them in numbered caches, each a dictionary from
 * image id to a reference-counted surface. The current cache index is mirrored into the applet's
 * content manager of the same number. SetNumCaches must run before any lookup because it allocates
 * the cache array; GetCache then builds each dictionary on first use. CreateSurfaceFromPath either
 * hands back a cached surface with its count raised, or loads a Texture2D through the current
 * content manager and wraps it. PushIndex and PopIndex let it switch to cache 0 for one call and
 * restore the previous index afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.zenmetor.shared;
using com.zenmetor.swerve;
using Microsoft.Xna.Framework.Graphics;

public class DRADARIA_SurfaceManager
{
    /// <summary>
    /// Saved cache indices, newest at position 0. PopIndex reads that end and throws if nothing was
    /// pushed.
    /// </summary>
    List<int> m_indexStack = new List<int>();

    private class CachedSurface : ICDisposable
    {
        public String m_id = "";
        public ICRenderSurface m_surface;
        /// <summary>
        /// Counts the CreateSurface calls sharing this entry. ReleaseSurface lowers it but never
        /// removes the entry.
        /// </summary>
        public UInt16 m_refCounter;
        #region ICDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }

    //---------------------------------------------------------------------------------------------------
    Dictionary<String, CachedSurface>[] m_caches;

    //---------------------------------------------------------------------------------------------------
    private Dictionary<String, CachedSurface> GetCache(int index)
    {
        // Dictionaries are built lazily, so an index inside the array never yields null here; an
        // index outside it throws.
        if (m_caches[index] == null)
            m_caches[index] = new Dictionary<String, CachedSurface>();

        return m_caches[index];
    }

    int m_curCacheIndex = 0;

    //---------------------------------------------------------------------------------------------------
    public void SetCurCache(int index)
    {
        m_curCacheIndex = index;
        // Keeping the content manager in step means the next texture load uses the manager
        // matching the cache it is stored in.
        CApplet.GetInstance().SetCurContentMgr(index);
    }

    //---------------------------------------------------------------------------------------------------
    public void PushIndex(int newIndex)
    {
        // Inserting at 0 makes the list a stack whose top is element 0.
        m_indexStack.Insert(0, m_curCacheIndex);
        SetCurCache(newIndex);
    }

    //---------------------------------------------------------------------------------------------------
    public void PopIndex()
    {
        int top = m_indexStack[0];
        m_indexStack.RemoveAt(0);
        SetCurCache(top);
    }

    //---------------------------------------------------------------------------------------------------
    public void SetNumCaches(int num)
    {
        m_caches = new Dictionary<String, CachedSurface>[num];
        CApplet.GetInstance().SetNumContentManagers(num);
    }

    //---------------------------------------------------------------------------------------------------
    private bool ShouldForceDefaultCache(String imagePath)
    {
        // things in the Atlas and Prelevel directories should always go to cache 0 (UAC cache)
        if (imagePath.Contains("/tpl/"))
            return true;

        return false;
    }

    //---------------------------------------------------------------------------------------------------
    public ICRenderSurface CreateSurfaceFromPath(String imagePath, String imageId, bool cache = true)
    {
        ICRenderSurface srf = null;

        if (string.IsNullOrEmpty(imagePath))
            return srf;

        // check to see if we should override cache to 0 due to the path
        bool forceCache = ShouldForceDefaultCache(imagePath);
        
        // check to see if the image is in cache 0
        bool inCacheZero = ImageInCache(imageId, 0);
        // An id already held in cache 0 is served from cache 0, even when another cache is
        // current.
        forceCache |= inCacheZero;

        if (forceCache)
            PushIndex(0);

        // When inCacheZero is false, this tests the current cache; after a forced PushIndex(0),
        // that is cache 0.
        if (inCacheZero || ImageInCache(imageId))
        {
            // A hit only raises the count. Nothing is loaded, and the same surface object is
            // returned.
            CachedSurface cache_srf = m_caches[m_curCacheIndex][imageId];
            cache_srf.m_refCounter++;

            srf = cache_srf.m_surface;
        }
        else
        {
            // The content manager loads assets by name without extension, so "ui/a.png" becomes
            // "ui/a".
            if (imagePath.EndsWith(".png"))
                imagePath = imagePath.Substring(0, imagePath.Length - 4);

            ICGraphics.Abstraction curAbstraction = ICGraphics.GetInstance().GetDefaultActiveAbstractionLayer();
            ICRenderSurface imageSurface = ICRenderSurface.CreateInstance(curAbstraction, ICRenderSurface.Type.STANDARD,
                ICRenderSurface.Targetability.NOT_RENDERTARGET);

            Texture2D texture = (Texture2D)CApplet.GetInstance().GetCurContentMgr().Load<Texture2D>(imagePath);

            ICRenderSurface.Param[] sp = new ICRenderSurface.Param[2]{
                                                        new ICRenderSurface.Param( ICRenderSurface.ParamId.INIT_FROM_TEXTURE2D, (object)texture ),
                                                        new ICRenderSurface.Param( ICRenderSurface.ParamId.TARGETABILITY, (object)null )
                                                     };
            imageSurface.Initialize(sp);

            // With cache false, the surface is returned but not recorded, so ReleaseSurface cannot
            // find it and a later call loads it again.
            if (cache)
            {
                CachedSurface csurface = new CachedSurface();
                csurface.m_id = imageId;
                csurface.m_surface = imageSurface;
                csurface.m_refCounter = 1;

                // The id was just found missing from this cache, so Add does not meet a duplicate
                // here.
                m_caches[m_curCacheIndex].Add(imageId, csurface);
            }

            srf = imageSurface;
        }

        // Restores the index saved by the matching PushIndex, keyed on the same forceCache value.
        if (forceCache)
            PopIndex();

        return srf;
    }

    //---------------------------------------------------------------------------------------------------
    public ICRenderSurface CreateSurface(String imageId, bool cache = true)
    {
        // The resource database registry is searched first; the resource manager's filename for
        // the id is the fallback when that yields nothing.
        String path;
        ((CResourceManager_v3)CApp.GetResourceManager()).SearchDatabaseRegistryForStreamValue(imageId, out path);

        if (string.IsNullOrEmpty(path))
            path = (string)App.RM().getFilename(imageId);

        return CreateSurfaceFromPath(path, imageId, cache);
    }

    //---------------------------------------------------------------------------------------------------
    public ICRenderSurface CreateSurface(byte[] pData, uint dataSize, uint mimeType, uint w, uint h)
    {
        // Surfaces built from raw bytes bypass the caches, so they are never counted or released
        // here.
        CArrayInputStream pngStream = new CArrayInputStream();
        pngStream.Open(pData, dataSize);

        ICRenderSurface imageSurface = ICRenderSurface.CreateSurfaceFromPNGStream(pngStream, w, h,
                                                                                        (mimeType == 3071772280u));
        return imageSurface;
    }

    //---------------------------------------------------------------------------------------------------
    public bool ReleaseSurface(String imageId)
    {
        // Returns true only on the call that brings the count to 0, and the entry stays in the
        // dictionary. Ids not in the current cache give false.
        if (ImageInCache(imageId))
        {
            CachedSurface srf = GetCache(m_curCacheIndex)[imageId];
            srf.m_refCounter--;
            if (srf.m_refCounter == 0)
                return true;
        }

        return false;
    }

    //---------------------------------------------------------------------------------------------------
    public bool ReleaseSurface(ICRenderSurface surf)
    {
        // Matches by surface reference in the current cache only, scanning linearly and stopping
        // at the first match.
        Dictionary<string, CachedSurface> cache = GetCache(m_curCacheIndex);
        foreach (String imageId in cache.Keys)
        {
            if (cache[imageId].m_surface == surf)
                return ReleaseSurface(imageId);
        }

        return false;
    }

    //---------------------------------------------------------------------------------------------------
    public bool IsImageExists(String imageId)
    {
        if (ImageInCache(imageId))
            return true;

        // When the id is not cached, this builds an ImageRes for it and reports whether that
        // produced a surface.
        ImageRes imgRes = new ImageRes(imageId);
        return imgRes.Surface != null;
    }

    //---------------------------------------------------------------------------------------------------
    public bool ImageInCache(String imageId)
    {
        return ImageInCache(imageId, m_curCacheIndex);
    }

    //---------------------------------------------------------------------------------------------------
    public bool ImageInCache(String imageId, int cacheIndex)
    {
        // A null id counts as absent instead of reaching ContainsKey, which throws on null keys.
        if (imageId == null)
            return false;

        return GetCache(cacheIndex).ContainsKey(imageId);
    }

    //---------------------------------------------------------------------------------------------------
    public UInt32 GetSurfaceWidth(ICRenderSurface surface)
    {
        if (surface == null)
            return 0;

        uint w, h;
        surface.GetWidthAndHeight(out w, out h);
        return w;
    }

    //---------------------------------------------------------------------------------------------------
    public UInt32 GetSurfaceHeight(ICRenderSurface surface)
    {
        uint w, h;
        surface.GetWidthAndHeight(out w, out h);
        return h;
    }

    //---------------------------------------------------------------------------------------------------
    public void ClearCache(int index)
    {
        // Drops the entries, releases the content manager at the same index, then forces a full
        // garbage collection.
        GetCache(index).Clear();
        CApplet.GetInstance().ReleaseContent(index);
        GC.Collect();
    }

    //---------------------------------------------------------------------------------------------------
    public void Clear()
    {
        // Clears every cache from the highest index down to 0, with one forced collection each.
        for (int i = m_caches.Length - 1; i >= 0; --i)
            ClearCache(i);
    }
};
