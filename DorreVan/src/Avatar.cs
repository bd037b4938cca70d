/*
 * Holds achievement and avatar-item data that XNA's content pipeline fills from named XML
 * elements, while fields marked ContentSerializerIgnore keep state set at runtime. An achievement
 * counts progress toward a step total or can be marked earned outright. An avatar item has an
 * unlock level, an availability flag and a per-instance id.
 */
using Microsoft.Xna.Framework.Content;

namespace DorreVan
{
    public class CAchievement
    {
        public CAchievement()
        {
            currentProgress = 0;
            // Defaults to one step, so without a "steps" element one unit of progress earns the
            // achievement.
            totalProgress = 1;
            synced = false;
            isSystemEarned = false;
        }

        public bool IsEarned()
        {
            // For example, with steps 5 it is earned once currentProgress reaches 5, or at once if
            // isSystemEarned is set.
            return isSystemEarned || (currentProgress >= totalProgress);
        }

        [ContentSerializerAttribute]
        public string name = "";

        [ContentSerializerAttribute(ElementName = "imageId")]
        public string imageResourceId = "";

        [ContentSerializerAttribute]
        public string screenName = "";

        [ContentSerializerAttribute]
        public string description = "";

        [ContentSerializerAttribute]
        public string completedDescription = "";

        [ContentSerializerAttribute(ElementName = "value")]
        public int val;

        [ContentSerializerIgnore]
        public int currentProgress;

        [ContentSerializerAttribute(ElementName = "steps")]
        public int totalProgress;

        [ContentSerializerAttribute]
        public bool hidden;

        [ContentSerializerIgnore]
        public bool synced;

        [ContentSerializerIgnore]
        public bool isSystemEarned;
    };

    public class CAvatarContent
    {
        public CAvatarContent()
        {
            m_available = false;
            // Ids come from one static counter shared by all instances, so objects built in order
            // get 0, 1, 2 and so on.
            m_id = gUID++;
        }

        public void SetAvailable( bool available )
        {
            m_available = available;
        }

        public bool IsAvailable()
        {
            return m_available;
        }

        public int GetUnlockLvl()
        {
            return m_unlockLvl;
        }

        public int GetId()
        {
            return m_id;
        }

        public string GetImageId()
        {
            return m_imageResId;
        }

        [ContentSerializerAttribute(ElementName = "image")]
        private string m_imageResId;

        [ContentSerializerIgnore]
        private bool m_available;

        [ContentSerializerAttribute(ElementName = "unlockLvl")]
        private int m_unlockLvl;

        [ContentSerializerIgnore]
        private int m_id;

        [ContentSerializerIgnore]
        private static int gUID;
    };

}
