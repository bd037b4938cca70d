/*
 * Turns each avatar content entry from the avatar config into a CAvatar, holds them in a list
 * indexed from 0, then unloads the loader's content. Unlock checks and random picks scan that list
 * using each avatar's unlock level.
 */
using System.Collections.Generic;

public class CAvatarManager {
    public CAvatarManager() {
        var avatarsList = DataLoader.Instance.LoadList<DorreVan.CAvatarContent>(AVATAR_CONFIG);
        m_avatars = new List<CAvatar>();
        foreach (var v in avatarsList) {
            m_avatars.Add(new CAvatar(v));
        }

        DataLoader.Instance.UnloadContent();
    }

    public void Dispose() {
        m_avatars = null;
    }

    public int GetAvatarsCount() {
        return m_avatars.Count;
    }

    /// <summary>
    /// Matches only an exact unlock level, so this is true just at the level where some avatar
    /// becomes available, not at later levels.
    /// </summary>
    public bool IsNewAvatarUnlocked(int level) {
        for (int i = 0; i < GetAvatarsCount(); ++i) {
            if (m_avatars[i].GetUnlockLvl() == level)
                return true;
        }
        return false;
    }

    public CAvatar GetAvatar(int id) {
        return m_avatars[id];
    }

    public CAvatar GetRandomAvatarForLevel(int level) {
        CVector<CAvatar> avatarsItems = new CVector<CAvatar>();
        for (int i = 0; i < GetAvatarsCount(); ++i) {
            CAvatar tmp = GetAvatar(i);
            if (level >= tmp.GetUnlockLvl()) {
                avatarsItems.AddElement(tmp);
            }
        }

        // Null when no avatar's unlock level is at or below the given level.
        if (avatarsItems.IsEmpty()) {
            return null;
        }

        int id = CRandGen.GetInstance().GetRandRange(0, avatarsItems.Size() - 1);
        return avatarsItems.ElementAt(id);
    }

    private List<CAvatar> m_avatars = new List<CAvatar>();
    internal static string AVATAR_CONFIG = "res/common/configs/avatars.xml";
}
