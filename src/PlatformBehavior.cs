using GameEye2D.Focus;
using UnityEngine;

/// <summary>
/// A platform activated by an attached jump from its trigger; the last one wins the level.
/// </summary>
[RequireComponent(typeof(Focus2D))]
public class PlatformBehavior : MonoBehaviour
{
    [SerializeField] private Color m_ActiveColor = new Color(1f, .85f, .3f, 1f);
    private bool m_Activated;

    public void AttachedActivate(Vector2 point, Vector2 normal)
    {
        if (!m_Activated)
        {
            m_Activated = true;
            GetComponent<SpriteRenderer>().color = m_ActiveColor;
            SceneData.instance.PlatformActivated(GetComponent<Focus2D>());
        }
    }
}
