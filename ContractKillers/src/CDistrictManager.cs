/*
 * Groups map areas loaded from the GPS_MAP_REGIONS polygons data into districts keyed by their
 * areaId, tracks which districts are locked, and answers position queries against the unlocked
 * ones. LoadDistricts builds each Area from its bounding box and triangles, creates a district the
 * first time an areaId appears, then calls LoadSavedData so saved lock flags overwrite the
 * defaults. Hit tests, random point picks and area-type lookups go through unlocked districts,
 * while Paint draws only areas of locked districts. UnlockDistrict and Release write the lock
 * flags back through Save into the save manager's Districts root.
 */
using System;
using com.zenmetor.shared;

public class CDistrictManager
{
    /// <summary>
    /// A group of areas sharing one region id, with a lock flag that hides it from hit tests and
    /// random point picks; the four edge getters give its bounding box over all its areas.
    /// </summary>
    private class District
    {
        public int id;
        public CVector<Area> m_areas = new CVector<Area>();
        public bool m_locked;

        /// <summary>
        /// Minimum of the areas' left edges, starting from Int32.MaxValue, which is also the result
        /// with no areas. Example: areas spanning x 10..50 and 30..90 give left 10, and GetRightX
        /// gives 90.
        /// </summary>
        public int GetLeftX()
        {
            int left = Int32.MaxValue;
            for (int j = 0; j < m_areas.Size(); ++j)
            {
                Area pArea = m_areas.ElementAt(j);
                left = CMath.Min(left, pArea.GetLeftX());
            }
            return left;
        }

        /// <summary>
        /// Starts at 0, so with no areas, or with every right edge below zero, the result is 0.
        /// </summary>
        public int GetRightX()
        {
            int right = 0;
            for (int j = 0; j < m_areas.Size(); ++j)
            {
                Area pArea = m_areas.ElementAt(j);
                right = CMath.Max(right, pArea.GetRightX());
            }
            return right;
        }

        /// <summary>
        /// Same scan as GetLeftX on the vertical axis; GetBottomY mirrors GetRightX and likewise
        /// starts at 0.
        /// </summary>
        public int GetTopY()
        {
            int top = Int32.MaxValue;
            for (int j = 0; j < m_areas.Size(); ++j)
            {
                Area pArea = m_areas.ElementAt(j);
                top = CMath.Min(top, pArea.GetTopY());
            }
            return top;
        }

        public int GetBottomY()
        {
            int bottom = 0;
            for (int j = 0; j < m_areas.Size(); ++j)
            {
                Area pArea = m_areas.ElementAt(j);
                bottom = CMath.Max(bottom, pArea.GetBottomY());
            }
            return bottom;
        }
    }

    /// <summary>
    /// A surface with its own offset; Paint adds the caller's offset, so (sx, sy) = (100, 50) and
    /// (x, y) = (5, 8) draw at (105, 58).
    /// </summary>
    private class AreaImage
    {
        public ICRenderSurface surface;
        public int x;
        public int y;

        public void Paint(int sx, int sy)
        {
            App.DGH().DrawImage(surface, sx + x, sy + y, 1.0f, 0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Districts in the order their region id first appeared while loading; the position here, not
    /// District.id, is what GetDistrictIdAt returns and UnlockDistrict takes.
    /// </summary>
    private CVector<District> m_districts = new CVector<District>();
    private CVector<AreaImage> m_areaImages = new CVector<AreaImage>();

    /// <summary>
    /// Returns the first area, scanning districts then areas in stored order, that contains the
    /// point and belongs to an unlocked district, or null when none does; IsAreaUnlocked,
    /// GetAreaTypeAt and GetRandomPointAtArea all rely on it.
    /// </summary>
    private Area GetAreaAt(int x, int y)
    {
        for (int i = 0; i < m_districts.Size(); ++i)
        {
            District pDistrict = m_districts.ElementAt(i);
            if (!pDistrict.m_locked)
            {
                CVector<Area> m_areas = m_districts.ElementAt(i).m_areas;
                for (int j = 0; j < m_areas.Size(); ++j)
                {
                    if (m_areas.ElementAt(j).Contains(x, y))
                    {
                        return m_areas.ElementAt(j);
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Appends to the caller's list without clearing it and keeps m_districts order, so callers
    /// pass a new empty list.
    /// </summary>
    private void GetUnlockedDistricts(ref CVector<District> unlockedDistricts)
    {
        for (int i = 0; i < m_districts.Size(); ++i)
        {
            District pDistrict = m_districts.ElementAt(i);
            if (!pDistrict.m_locked)
            {
                unlockedDistricts.AddElement((pDistrict));
            }
        }
    }

    /// <summary>
    /// Picks an unlocked district by index, then an area inside it, so each district is equally
    /// likely whatever its area count or size; this needs at least one unlocked district holding at
    /// least one area.
    /// </summary>
    public void GetRandomPointInUnlockedDistrict(ref CPoint point)
    {
        CVector<CDistrictManager.District> unlockedDistricts = new CVector<CDistrictManager.District>();
        GetUnlockedDistricts(ref unlockedDistricts);
        int districtId = CRandGen.GetInstance().GetRandRange(0, unlockedDistricts.Size() - 1);
        CVector<Area> m_areas = unlockedDistricts.ElementAt(districtId).m_areas;
        int areaId = CRandGen.GetInstance().GetRandRange(0, m_areas.Size() - 1);
        m_areas.ElementAt(areaId).GetRandomPointInside(ref point);
    }

    /// <summary>
    /// Leaves point unchanged when (x, y) lies in no unlocked area.
    /// </summary>
    public void GetRandomPointAtArea(int x, int y, ref CPoint point)
    {
        Area pArea = GetAreaAt(x, y);
        if (pArea != null)
        {
            pArea.GetRandomPointInside(ref point);
        }
    }

    /// <summary>
    /// districtId indexes the unlocked list, not m_districts or District.id: with districts [0
    /// unlocked, 2 locked, 1 unlocked], index 1 means region 1. Out-of-range ids report through
    /// CHECK and leave point unchanged.
    /// </summary>
    public void GetRandomPointInDistrict(int districtId, ref CPoint point)
    {
        CVector<District> unlockedDistricts = new CVector<CDistrictManager.District>();
        GetUnlockedDistricts(ref unlockedDistricts);
        if (!(GlobalFunctions.CHECK(districtId >= 0 && districtId < unlockedDistricts.Size(), "DistrictId probably locked. Bad game design.")))
        {
            return;
        }

        int areaId = CRandGen.GetInstance().GetRandRange(0, unlockedDistricts.ElementAt(districtId).m_areas.Size() - 1);
        unlockedDistricts.ElementAt(districtId).m_areas.ElementAt(areaId).GetRandomPointInside(ref point);
    }

    /// <summary>
    /// Returns -1 for a point outside every unlocked area.
    /// </summary>
    public int GetAreaTypeAt(int x, int y)
    {
        Area pArea = GetAreaAt(x, y);
        if (pArea != null)
        {
            return pArea.GetAreaType();
        }
        return -1;
    }

    /// <summary>
    /// Unlike GetAreaAt this also checks locked districts and returns the position in m_districts;
    /// a point in no area gives 0, the same value as a hit in the first district.
    /// </summary>
    public int GetDistrictIdAt(int x, int y)
    {
        for (int i = 0; i < m_districts.Size(); ++i)
        {
            CVector<Area> areas = m_districts.ElementAt(i).m_areas;
            for (int j = 0; j < areas.Size(); ++j)
            {
                if (areas.ElementAt(j).Contains(x, y))
                {
                    return i;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Each poly becomes one Area and its areaId chooses the district. Example: polys with areaId
    /// 0, 2, 0, 1 produce districts [0, 2, 1], where 0 holds two areas and starts unlocked while 2
    /// and 1 start locked.
    /// </summary>
    public void LoadDistricts()
    {
        App.RM().getFilename("GPS_MAP_REGIONS");

        XDictionary dlvlDict = DataLoader.Instance.LoadDictFromTextFile("GPS_MAP_REGIONS", "polygons");
        GlobalFunctions.ASSERT(dlvlDict != null, "Can't load map regions xml file");

        for (int i = 0, polyCount = dlvlDict.ItemCount("poly"); i < polyCount; ++i)
        {
            XDictionary areaDesc = dlvlDict.GetListItem("poly", i);
            GlobalFunctions.ASSERT(areaDesc != null, "Can't find <poly> element");

            int locationType = 0; //e.g. police department, banner, map pin,  etc
            int id = 0; //e.g. city, restaunt, etc

            int regionId = 0; //e.g. washington, miami, etc
            locationType = areaDesc.Int("locType");
            regionId = -1;
            regionId = areaDesc.Int("areaId");
            id = areaDesc.Int("id");

            //read bounding box
            int x = 0;
            int y = 0;
            int width = 0;
            int height = 0;
            x = areaDesc.Int("x");
            y = areaDesc.Int("y");
            width = areaDesc.Int("width");
            height = areaDesc.Int("height");

            //create area
            Area pDistrictArea = new Area(locationType, id, x, y, width, height);

            //populate it with triangles
            for (int j = areaDesc.ItemCount("triangle"), k = 0; k < j; ++k)
            {
                XDictionary triangleDesc = areaDesc.GetListItem("triangle", k);
                int[] x1 = new int [3];
                int[] y1 = new int [3];
                // Only the first three point entries of a triangle are read; a missing one trips
                // the ASSERT.
                for (int l = 0; l < 3; ++l)
                {
                    XDictionary point = triangleDesc.GetListItem("point", l);
                    GlobalFunctions.ASSERT(point != null, "Can't find any points in one of area descriptions");
                    x1[l] = point.Int("x");
                    y1[l] = point.Int("y");
                }
                Triangle pTriangle = new Triangle(x1[0], y1[0], x1[1], y1[1], x1[2], y1[2]);
                pDistrictArea.m_triangles.AddElement(pTriangle);
            }

            // add area to correct district
            bool newk = false;

            // Region ids stay unique in m_districts because a district is created only when no
            // match exists, so at most one district takes the area and newk records whether one
            // did.
            for (int i2 = 0; i2 < m_districts.Size(); ++i2)
            {
                District districk = m_districts.ElementAt(i2);
                if (districk.id == regionId)
                {
                    districk.m_areas.AddElement(pDistrictArea);
                    newk = true;
                }
            }

            if (!newk)
            {
                District districk = new District();
                districk.id = regionId;
                // Region 0 starts unlocked and every other region locked; LoadSavedData may then
                // change either.
                if (regionId == 0) districk.m_locked = false;
                else districk.m_locked = true;
                districk.m_areas.AddElement(pDistrictArea);
                m_districts.AddElement(districk);
            }
        }

        // Must run after every district exists, because saved entries are matched to loaded districts.
        LoadSavedData();
    }

    /// <summary>
    /// Writes lock flags into the save root without scheduling a disk write, then drops triangles,
    /// area lists and both vectors, so LoadDistricts must run again before the manager is used.
    /// </summary>
    public void Release()
    {
        //save unlocked district
        Save(false);

        for (int i = 0; i < m_districts.Size(); ++i)
        {
            CVector<Area> m_areas = m_districts.ElementAt(i).m_areas;
            for (int j = 0; j < m_areas.Size(); ++j)
            {
                DGHelper.SAFE_DELETE_VECTOR(ref m_areas.ElementAt(j).m_triangles);
            }
            DGHelper.SAFE_DELETE_VECTOR(ref m_areas);
        }
        DGHelper.SAFE_DELETE_VECTOR(ref m_districts);
        DGHelper.SAFE_DELETE_VECTOR(ref m_areaImages);
    }

    /// <summary>
    /// Draws only areas of locked districts, offset by (sx, sy); unlocked districts draw nothing
    /// here.
    /// </summary>
    public void Paint(int sx, int sy)
    {
        for (int k = 0; k < m_districts.Size(); ++k)
        {
            if (m_districts.ElementAt(k).m_locked)
            {
                CVector<Area> m_areas = m_districts.ElementAt(k).m_areas;
                for (int j = 0; j < m_areas.Size(); ++j)
                {
                    m_areas.ElementAt(j).Paint(sx, sy);
                }
            }
        }
    }

    /// <summary>
    /// True only when the point lies in an area of an unlocked district.
    /// </summary>
    public bool IsAreaUnlocked(int x, int y)
    {
        return GetAreaAt(x, y) != null;
    }

    /// <summary>
    /// id is a position in m_districts, the value GetDistrictIdAt returns, not District.id; a valid
    /// id unlocks the district and schedules a disk save on the save manager's next update.
    /// </summary>
    public void UnlockDistrict(int id)
    {
        if (!GlobalFunctions.CHECK(id >= 0 && id < m_districts.Size(), "Wrong district id to unlock"))
        {
            return;
        }

        m_districts.ElementAt(id).m_locked = false;
        Save(true);
    }

    public int GetUnlockedDistrictsCount()
    {
        int counter = 0;
        for (int k = 0; k < m_districts.Size(); ++k)
        {
            District pDistrict = m_districts.ElementAt(k);
            if (!pDistrict.m_locked)
            {
                ++counter;
            }
        }
        return counter;
    }

    /// <summary>
    /// Rebuilds the whole districts list on each call, one entry per district with its id and a 0
    /// or 1 locked flag, and replaces root["districts"], so the previous list is dropped. Writing
    /// to disk is left to the save manager's next update.
    /// </summary>
    public void Save(bool saveToDisk)
    {
        XDictionary root = App.SaveManager().GetRootElement(CSaveManager.RootType.Districts, true);
        XDictionary districtsRoot = new XDictionary();

        //check if root element was found
        GlobalFunctions.ASSERT(districtsRoot != null, "items root element not found district saving");

        //save district
        for (int i = 0; i < m_districts.Size(); ++i)
        {
            XDictionary district = new XDictionary();

            //check if district item is not null
            GlobalFunctions.ASSERT(district != null, "items root element not found district saving");

            District pDistrict = m_districts.ElementAt(i);
            district.AddInt("id", pDistrict.id);
            district.AddInt("locked", pDistrict.m_locked ? 1 : 0);
            districtsRoot.AddListItem("district", district);
        }
        root["districts"] = districtsRoot;

        //save data only if requested
        if (saveToDisk)
        {
            App.SaveManager().SaveOnNextUpdate(CSaveManager.RootType.Districts, false);
        }
    }

    /// <summary>
    /// Reads the Districts root without the create flag that Save passes; a root with no districts
    /// dictionary leaves the loaded defaults untouched.
    /// </summary>
    public void LoadSavedData()
    {
        XDictionary districtsRoot = App.SaveManager().GetRootElement(CSaveManager.RootType.Districts, false);
        XDictionary districtsDictionary = districtsRoot.Dict("districts");
        if (districtsDictionary == null)
        {
            return;
        }

        //load districts
        for (int i = 0, districtsCount = districtsDictionary.ItemCount("district"); i < districtsCount; ++i)
        {
            XDictionary district = districtsDictionary.GetListItem("district", i);

            // Save writes both values with AddInt, so locked arrives as 0 or 1 before ToBool reads
            // it.
            int id = CXmlHelper.GetAttributeValue(district, "id").ToInt();
            bool locked = CXmlHelper.GetAttributeValue(district, "locked").ToBool();

            // The saved id is matched against District.id. Ids with no loaded district are
            // ignored.
            for (int j = 0; j < m_districts.Size(); ++j)
            {
                District pDistrict = m_districts.ElementAt(j);
                if (pDistrict.id == id)
                {
                    pDistrict.m_locked = locked;
                }
            }
        }
    }

    public void Dispose()
    {
    }
}
