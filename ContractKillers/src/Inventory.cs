/*
 * Builds game inventory objects from dictionary nodes. CVehicleType lazily loads a 3D vehicle
 * model and hands out duplicated copies under a reference count, while CItem is the base for shop
 * items and CScanItem is one concrete item. CItem.init parses ids, texts, stats and image resource
 * IDs, and each protected setter records both a current and an original value. loadResources
 * creates image surfaces from those IDs, and releaseResources returns them. checkOverride applies
 * override values whenever the override manager's change mark moves, restoring the originals for
 * any attribute not overridden.
 */
using System;

public class CVehicleType
{
    /// <summary>
    /// Holds the dummy node that LoadModel finds inside the loaded file, not the file's root, and
    /// GetModelCopy duplicates this node.
    /// </summary>
    private com.zenmetor.m3g.Object3D m_model;
    /// <summary>
    /// Counts copies handed out by GetModelCopy and not yet released; the cached model is dropped
    /// when this returns to zero.
    /// </summary>
    private int m_modelRefCount;
    private XString m_groundDummyName = new XString();
    private XString m_m3gResourceID = new XString();

    public CVehicleType()
    {
        m_modelRefCount = 0;
        m_model = null;
    }

    public void Dispose()
    {
        CleanupResource();
    }
    /// <summary>
    /// Loads the model on first use, or after the count fell back to zero, and returns a duplicate
    /// so each caller owns a separate node. If loading fails it returns null without incrementing
    /// the count, so that null must not be followed by ReleaseVehicleModelCopy.
    /// </summary>
    public com.zenmetor.m3g.Group GetModelCopy()
    {
        if (m_model == null)
        {
            LoadModel();
            if (m_model == null)
            {
                return null;
            }
        }
        ++m_modelRefCount;
        return (com.zenmetor.m3g.Group)m_model.duplicate();
    }

    /// <summary>
    /// Pair each successful GetModelCopy with one call here; the last release clears the cached
    /// model, and the next GetModelCopy reloads it from the resource.
    /// </summary>
    public void ReleaseVehicleModelCopy()
    {
        GlobalFunctions.ASSERT(m_modelRefCount > 0, "Visual character refCount system works wrong");
        --m_modelRefCount;
        if (0 == m_modelRefCount)
        {
            CleanupResource();
        }
    }

    /// <summary>
    /// Reads the dummy name from the info section and the m3g resource ID from the model section,
    /// which are the two values LoadModel needs; it must run before the first GetModelCopy.
    /// </summary>
    public void Parse(XDictionary pNode)
    {
        GlobalFunctions.ASSERT(null != pNode, "Algorithm works wrong. This pointer must be non zero");
        XDictionary xInfo = pNode.Dict("info");
        m_groundDummyName = (XString)xInfo.String("dummy");
        XDictionary xModelInfo = pNode.Dict("model");
        m_m3gResourceID = (XString)xModelInfo.String("m3g");
        XDictionary xInfoNode = pNode.Dict("info");
        GlobalFunctions.ASSERT(null != xInfoNode, "Xml-file doesn't contain 'info' section");
        ParseInfo(xInfoNode);

        XDictionary xModelNode = pNode.Dict("model");
        GlobalFunctions.ASSERT(null != xModelNode, "Xml-file doesn't contain 'model' section");
        ParseModel(xModelNode);
    }
    private void ParseInfo(XDictionary pNode)
    {
        if (!GlobalFunctions.CHECK(null != pNode, "Invalid poointer"))
        {
            return;
        }

        m_groundDummyName = CXmlHelper.GetAttributeValue(pNode, "dummy");
    }
    private void ParseModel(XDictionary pNode)
    {
        if (!GlobalFunctions.CHECK(null != pNode, "Invalid poointer"))
        {
            return;
        }

        m_m3gResourceID = CXmlHelper.GetAttributeValue(pNode, "m3g");
    }
    /// <summary>
    /// Loads the m3g object by resource ID, then looks up the dummy by the Swerve ID derived from
    /// its name. If either step fails, m_model stays null and the failure is reported through
    /// CHECK.
    /// </summary>
    private void LoadModel()
    {
        GlobalFunctions.ASSERT(null == m_model, "Repeated loading on model");

        com.zenmetor.m3g.Object3D model = App.LoadObject3D(m_m3gResourceID.ToChar());
        if (!GlobalFunctions.CHECK(null != model, "Can't load peron's model m3g-file"))
        {
            return;
        }
        m_model = model.find(DGHelper.getSwerveID(m_groundDummyName.ToChar()));
        GlobalFunctions.CHECK(null != m_model, "Can't find person's dummy object to operate with it");
    }
    private void CleanupResource()
    {
        m_model = null;
    }
}
/// <summary>
/// Each price, level and text field has an orig twin: the protected setters write both, while
/// doOverride writes only the current one, so dropping an override restores the parsed value.
/// </summary>
public abstract class CItem : ICDisposable
{
    /// <summary>
    /// Shop filter bits: the weapon category values of CDH_Weapon.GetCategory.
    /// </summary>
    public enum EWeaponCategoryBit
    {
        BIT_HANDGUN = (int)CDH_Weapon.EWeaponCategory.CATEGORY_HANDGUN,
        BIT_ASSAULT = (int)CDH_Weapon.EWeaponCategory.CATEGORY_AUTOMATIC,
        BIT_SNIPER = (int)CDH_Weapon.EWeaponCategory.CATEGORY_SNIPER,
        BIT_SHOTGUN = (int)CDH_Weapon.EWeaponCategory.CATEGORY_SHOTGUN,
        BIT_SPECIAL = (int)CDH_Weapon.EWeaponCategory.CATEGORY_EXOTIC,
    }

    public enum EItemTypes
    {
        TYPE_WEAPON,
        TYPE_GEAR,
        TYPE_AMMO,
        TYPE_MEDICANT,
        TYPE_ENERGY,
        TYPE_IAPCURRENCY,
        TYPE_SCAN,
        TYPE_CURRENCY,
        TYPE_WEAPON_TAPJOY,
        TYPE_AMMO_PACK,
        TYPE_GO_PILL,
        TYPE_ARMOR
    }

    /// <summary>
    /// Last change mark seen from the override manager; it starts at 0, so overrides are first
    /// applied once the manager's mark differs from 0.
    /// </summary>
    private uint m_overrideMark;
    private int m_id;
    private string m_name = "";
    private string m_origName = "";
    private string m_description = "";
    private string m_origDescription = "";
    private string m_origExtraText = "";
    private string m_extraText = "";
    private int m_priceCredits;
    private int m_origPriceCredits;
    private int m_pricePoints;
    private int m_origPricePoints;
    private int m_priceIAP;
    private int m_origPriceIAP;
    private int m_unlockLvl;
    private int m_origUnlockLvl;
    private string m_shopImageResId;
    private string m_bigImageResId;
    private com.zenmetor.shared.ICRenderSurface m_shopImage;
    private com.zenmetor.shared.ICRenderSurface m_bigImage;
    private bool m_newMarked;
    private bool m_saleMarked;
    private bool m_limitedMarked;
    private bool m_featuredMarked;
    private bool m_hidden;
    private int m_imgPadding;

    public CItem(int id = 0)
    {
        m_overrideMark = 0;
        m_id = id;
        m_priceCredits = 0;
        m_origPriceCredits = 0;
        m_pricePoints = 0;
        m_origPricePoints = 0;
        m_priceIAP = 0;
        m_origPriceIAP = 0;
        m_unlockLvl = 0;
        m_origUnlockLvl = 0;
        m_imgPadding = 0;
        m_shopImageResId = null;
        m_bigImageResId = null;
        m_shopImage = null;
        m_bigImage = null;
        m_newMarked = false;
        m_saleMarked = false;
        m_limitedMarked = false;
        m_featuredMarked = false;
    }

    public virtual void Dispose()
    {
        releaseResources();
    }
    public virtual void init(XDictionary data)
    {
        Parse(data);
    }
    public virtual int getId()
    {
        return m_id;
    }
    public XString getName()
    {
        return (XString)m_name;
    }
    public XString getDescription()
    {
        return (XString)m_description;
    }
    public XString getExtraText()
    {
        return (XString)m_extraText;
    }
    public int getPriceCredits()
    {
        return m_priceCredits;
    }
    public int getPricePoints()
    {
        return m_pricePoints;
    }
    public int getPriceIAP()
    {
        return m_priceIAP;
    }
    /// <summary>
    /// Sets both the current and the original IAP price, so a later doOverride without a price_iap
    /// override keeps this value.
    /// </summary>
    public virtual void setPriceIAP(int val)
    {
        m_origPriceIAP = m_priceIAP = val;
    }
    public int getUnlockLvl()
    {
        return m_unlockLvl;
    }
    public int GetImgPadding()
    {
        return m_imgPadding;
    }
    public bool isNewMarked()
    {
        return m_newMarked;
    }
    public bool isSaleMarked()
    {
        return m_saleMarked;
    }
    public bool isLimitedMarked()
    {
        return m_limitedMarked;
    }
    public bool isFeaturedMarked()
    {
        return m_featuredMarked;
    }
    public virtual com.zenmetor.shared.ICRenderSurface getBigImage()
    {
        return m_bigImage;
    }
    public virtual com.zenmetor.shared.ICRenderSurface getShopImage()
    {
        return m_shopImage;
    }
    public virtual bool isHidden()
    {
        return m_hidden;
    }
    /// <summary>
    /// The base item reports unavailable; subclasses decide their own availability.
    /// </summary>
    public virtual bool isAvailable()
    {
        return false;
    }

    public abstract void setAvailable(bool available);

    public abstract EItemTypes getType();
    /// <summary>
    /// Creates surfaces only for resource IDs that were set, typically by ParseGraphics; the
    /// resource manager maps each ID to a file name, and the ID itself is passed along with it.
    /// </summary>
    public virtual void loadResources()
    {
        if (null != m_bigImageResId)
        {
            m_bigImage = App.SurfaceManager().CreateSurfaceFromPath(App.RM().getFilename(m_bigImageResId),
                                                                      m_bigImageResId, true);
        }
        if (null != m_shopImageResId)
        {
            m_shopImage = App.SurfaceManager().CreateSurfaceFromPath(App.RM().getFilename(m_shopImageResId),
                                                                       m_shopImageResId, true);
        }
    }
    /// <summary>
    /// Releases by resource ID only the images that have both an ID and a created surface.
    /// </summary>
    public virtual void releaseResources()
    {
        if (null != m_bigImageResId && m_bigImage != null)
        {
            App.CRM().releaseResource(m_bigImageResId);
        }
        if (null != m_shopImageResId && m_shopImage != null)
        {
            App.CRM().releaseResource(m_shopImageResId);
        }
    }
    /// <summary>
    /// Example: a new item holds mark 0 and the manager's mark is 3, so the item stores 3 and runs
    /// doOverride; a second call while the mark is still 3 returns false and changes nothing.
    /// Otherwise returns whether any override value was found.
    /// </summary>
    public bool checkOverride()
    {
        COverrideManager overrideManager = App.OverrideManager();
        if (overrideManager.changesMark() != m_overrideMark)
        {
            m_overrideMark = overrideManager.changesMark();
            return doOverride(overrideManager, getUIDString());
        }
        return false;
    }

    protected virtual void setId(int id)
    {
        m_id = id;
    }
    protected virtual void setName(string name)
    {
        m_origName = m_name = name;
    }
    protected virtual void setDescription(string description)
    {
        m_origDescription = m_description = description;
    }
    protected virtual void setExtraText(string extraText)
    {
        m_origExtraText = m_extraText = extraText;
    }
    protected virtual void setPriceCredits(int val)
    {
        m_origPriceCredits = m_priceCredits = val;
    }
    protected virtual void setPricePoints(int val)
    {
        m_origPricePoints = m_pricePoints = val;
    }
    protected virtual void setUnlockLvl(int lvl)
    {
        m_origUnlockLvl = m_unlockLvl = lvl;
    }
    protected virtual string getBigImageResId()
    {
        return m_bigImageResId;
    }
    protected virtual void setBigImageResId(string resId)
    {
        m_bigImageResId = resId;
    }
    protected virtual string getShopImageResId()
    {
        return m_shopImageResId;
    }
    protected virtual void setShopImageResId(string resId)
    {
        m_shopImageResId = resId;
    }
    protected virtual void setBigImage(com.zenmetor.shared.ICRenderSurface img)
    {
        m_bigImage = img;
    }
    protected virtual void setShopImage(com.zenmetor.shared.ICRenderSurface img)
    {
        m_shopImage = img;
    }
    protected virtual void setImgPadding(int padding)
    {
        m_imgPadding = padding;
    }

    /// <summary>
    /// The id attribute is optional, and the constructor's id is kept when it is absent or empty.
    /// Texts and stats are read from their subsections when present, otherwise from the node
    /// itself, so both flat and nested layouts parse.
    /// </summary>
    protected virtual void Parse(XDictionary data)
    {
        string id = CXmlHelper.GetCharAttributeValueOptional(data, "id");
        if (!string.IsNullOrEmpty(id))
        {
            m_id = new XString(id).ToInt();
        }

        XDictionary textsN = data.Dict("texts");
        if (null != textsN)
        {
            ParseTexts(textsN);
        }
        else
        {
            ParseTexts(data);
        }

        XDictionary statsN = data.Dict("stats");
        if (null != statsN)
        {
            ParseStats(statsN);
        }
        else
        {
            ParseStats(data);
        }

        XDictionary graphicsN = data.Dict("graphics");
        ParseGraphics(graphicsN);
    }
    /// <summary>
    /// Name and description pass through Window.ResString before being stored, and a null result
    /// leaves the previous value in place. The description defaults to an empty string when absent.
    /// </summary>
    protected virtual void ParseTexts(XDictionary texts)
    {
        string tmpName = Window.ResString(CXmlHelper.GetCharAttributeValueOptional(texts, "name"));
        if(tmpName != null)
        {
            setName(tmpName);
        }

        string tmpDescr = Window.ResString((string)CXmlHelper.GetAttributeValueOrUseDefault(texts, "desc", (XString)""));
        if(tmpDescr != null)
            setDescription(tmpDescr);
    }

    /// <summary>
    /// hidden defaults to "0", which reads as false. Each price or level attribute is applied only
    /// when present, so an absent one keeps its prior value, which is 0 after construction. Extra
    /// text is always set, to an empty string when missing.
    /// </summary>
    protected virtual void ParseStats(XDictionary stats)
    {
        m_hidden = CXmlHelper.GetAttributeValueOrUseDefault(stats, "hidden", (XString)"0" ).ToBool();

        string priceCreditN = CXmlHelper.GetCharAttributeValueOptional(stats, "price_credits");
        if (priceCreditN != null)
        {
            setPriceCredits(new XString(priceCreditN).ToInt());
        }
        string priceN = CXmlHelper.GetCharAttributeValueOptional(stats, "price_points");
        if(priceN != null)
        {
            setPricePoints(new XString(priceN).ToInt());
        }
        string lvlN = CXmlHelper.GetCharAttributeValueOptional(stats, "unlock_level");
        if(lvlN != null)
        {
            setUnlockLvl(new XString(lvlN).ToInt());
        }
        string priceIAPN = CXmlHelper.GetCharAttributeValueOptional(stats , "price_iap");
        if (priceIAPN != null)
        {
            setPriceIAP(new XString(priceIAPN).ToInt());
        }

        XString txtExtraText = CXmlHelper.GetAttributeValueOrUseDefault(stats , "extra_text", (XString)"");
        setExtraText((string)txtExtraText);
    }

    /// <summary>
    /// A value containing IDB_ is used as a resource ID as it stands; any other value is treated as
    /// a name and converted through the resource manager.
    /// </summary>
    protected virtual void ParseGraphics(XDictionary g)
    {
        string shopImgN = CXmlHelper.GetCharAttributeValueOptional(g , "shop_button");
        if(shopImgN != null)
        {
            if (shopImgN.Contains("IDB_"))
            {
                setShopImageResId(shopImgN);
            }
            else
            {
                setShopImageResId(App.RM().getResourceID(shopImgN));
            }
        }
        string bigImgN = CXmlHelper.GetCharAttributeValueOptional(g, "big_image");
        if(bigImgN != null)
        {
            if (bigImgN.Contains("IDB_"))
            {
                setBigImageResId(bigImgN);
            }
            else
            {
                setBigImageResId(App.RM().getResourceID(bigImgN));
            }
        }
    }

    /// <summary>
    /// Each attribute is either set from its override or reset: prices, level and texts go back to
    /// their orig values, and the four marks go back to false. Integer overrides are cast from
    /// ulong to int, and any nonzero mark value counts as true. Returns true when at least one
    /// attribute was overridden.
    /// </summary>
    protected virtual bool doOverride(COverrideManager overrideManager, XString uidString)
    {
        bool changed = false;

        ulong overrideAttrVal;
        if (overrideManager.FindIntAttribute(uidString.ToChar(), "price_credits", out overrideAttrVal))
        {
            m_priceCredits = (int)overrideAttrVal;
            changed = true;
        }
        else
        {
            m_priceCredits = m_origPriceCredits;
        }

        if (overrideManager.FindIntAttribute(uidString.ToChar(), "price_points", out overrideAttrVal))
        {
            m_pricePoints = (int)overrideAttrVal;
            changed = true;
        }
        else
        {
            m_pricePoints = m_origPricePoints;
        }

        if (overrideManager.FindIntAttribute(uidString.ToChar(), "price_iap", out overrideAttrVal))
        {
            m_priceIAP = (int)overrideAttrVal;
            changed = true;
        }
        else
        {
            m_priceIAP = m_origPriceIAP;
        }

        if (overrideManager.FindIntAttribute(uidString.ToChar(), "unlock_level", out overrideAttrVal))
        {
            m_unlockLvl = (int)overrideAttrVal;
            changed = true;
        }
        else
        {
            m_unlockLvl = m_origUnlockLvl;
        }

        if (overrideManager.FindIntAttribute(uidString.ToChar(), "new_marked", out overrideAttrVal))
        {
            m_newMarked = (0 != overrideAttrVal);
            changed = true;
        }
        else
        {
            m_newMarked = false;
        }

        if (overrideManager.FindIntAttribute(uidString.ToChar(), "sale_marked", out overrideAttrVal))
        {
            m_saleMarked = (0 != overrideAttrVal);
            changed = true;
        }
        else
        {
            m_saleMarked = false;
        }

        if (overrideManager.FindIntAttribute(uidString.ToChar(), "limited_marked", out overrideAttrVal))
        {
            m_limitedMarked = (0 != overrideAttrVal);
            changed = true;
        }
        else
        {
            m_limitedMarked = false;
        }

        if (overrideManager.FindIntAttribute(uidString.ToChar(), "featured_marked", out overrideAttrVal))
        {
            m_featuredMarked = (0 != overrideAttrVal);
            changed = true;
        }
        else
        {
            m_featuredMarked = false;
        }

        // String overrides arrive as wide strings and are converted through CStrChar to a .NET
        // string before being stored.
        com.zenmetor.shared.CStrWChar overrideStrVal = new com.zenmetor.shared.CStrWChar();
        if (overrideManager.FindStringAttribute(uidString.ToChar(), "name", out overrideStrVal))
        {
            m_name = ((com.zenmetor.shared.CStrChar)overrideStrVal).ToString();
            changed = true;
        }
        else
        {
            m_name = m_origName;
        }

        if (overrideManager.FindStringAttribute(uidString.ToChar(), "desc", out overrideStrVal))
        {
            m_description = ((com.zenmetor.shared.CStrChar)overrideStrVal).ToString();
            changed = true;
        }
        else
        {
            m_description = m_origDescription;
        }

        if (overrideManager.FindStringAttribute(uidString.ToChar(), "extra_text", out overrideStrVal))
        {
            m_extraText = ((com.zenmetor.shared.CStrChar)overrideStrVal).ToString();
            changed = true;
        }
        else
        {
            m_extraText = m_origExtraText;
        }

        return changed;
    }

    protected abstract XString getUIDString();
}
/// <summary>
/// Scan item that always reports unavailable, ignores setAvailable, and adds a scan amount parsed
/// from stats.
/// </summary>
public class CScanItem : CItem
{
    private bool m_available;
    private int m_scansCount;

    public CScanItem(int id)
        : base(id)
    {
        m_available = false;
    }
    public override bool isAvailable()
    {
        return false;
    }

    public override void setAvailable(bool available)
    {
    }
    public int getAmount()
    {
        return m_scansCount;
    }

    public override CItem.EItemTypes getType()
    {
        return CItem.EItemTypes.TYPE_SCAN;
    }

    protected override void ParseStats(XDictionary stats)
    {
        base.ParseStats(stats);
        // Base parsing runs first. scans is read with GetAttributeValue instead of an optional
        // getter, so every scan item's stats are expected to contain it.
        m_scansCount = CXmlHelper.GetAttributeValue(stats, "scans").ToInt();
    }
    /// <summary>
    /// Override key for this item, looked up by doOverride; for example, id 7 gives scan_7.
    /// </summary>
    protected override XString getUIDString()
    {
        return XString.Format("scan_{0}", getId());
    }
}
public class DRADARIA_SaveManager
{
    internal static string kwcsSGFileName = "savebh.dat";
    private static XDictionary m_xml;

    /// <summary>
    /// Opens the save file and returns quietly if it cannot be opened. The first byte is read as
    /// the XOR key, and the rest goes into a buffer sized from the full file length. Only the bytes
    /// actually read are passed to the decipher routine.
    /// </summary>
    public static void Init()
    {
        com.zenmetor.shared.ICFile m_file = com.zenmetor.shared.ICFileMgr.GetInstance().Open(kwcsSGFileName, 0);
        if (m_file == null)
        {
            return;
        }
        if (m_file != null)
        {
            byte key = 0;
            m_file.Read(ref key, 1);

            uint dataSize = com.zenmetor.shared.ICFileMgr.GetInstance().Size(kwcsSGFileName);
            byte[] data = new byte[dataSize];
            // Example: a 100-byte file gives a 100-byte buffer; after the key byte, 99 bytes are
            // requested, and only readfile of them are deciphered.
            uint readfile = m_file.Read(data, (uint)dataSize - 1);

            DRADARIA_XorCrypt.Decypher(data, (int)readfile, key);
        }
        com.zenmetor.shared.ICFileMgr.GetInstance().Close(m_file);
    }
}
