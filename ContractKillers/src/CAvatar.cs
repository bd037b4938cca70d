/*
 * Wraps an avatar content object, forwarding its availability flag, unlock level, id and image id,
 * and declares a plain data holder for one animation's alive and loop flags, transition timing and
 * blend weights.
 */
using com.zenmetor.shared;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

public class CAvatar {

    public com.zenmetor.shared.ICRenderSurface m_image;

    /// <summary>
    /// The content object is stored unchecked, and every other method dereferences it, so it must
    /// not be null.
    /// </summary>
    public CAvatar(DorreVan.CAvatarContent content) {
        m_content = content;
    }

    public void SetAvailable(bool available) {
        m_content.SetAvailable(available);
    }

    public bool IsAvailable() {
        return m_content.IsAvailable();
    }

    public int GetUnlockLvl() {
        return m_content.GetUnlockLvl();
    }

    public int GetId() {
        return m_content.GetId();
    }

    public string GetImageId() {
        return m_content.GetImageId();
    }

    private DorreVan.CAvatarContent m_content;
}

public class AnimationDescriptor {
    public bool m_isAlive;
    public bool m_isLooped;
    public int m_transition_duration;
    public float m_desired_weight;
    public float m_cur_weight;
    public float m_start_weight;
    public int m_transition_elapsed_time;
    public AnimationInstance m_ai;
}
