using UnityEngine;

/// <summary>
/// Swaps the sprites under it between an outline and a plain material by the Stars setting.
/// </summary>
public class StaticOutlineSize : MonoBehaviour
{
    [SerializeField] private Material m_Outline, m_Plain;

    private void Awake()
    {
        SwitchShaders(transform, SaveLoad.instance.settings.Stars);
    }

    public void SwitchShaders(Transform target, bool stars)
    {
        foreach (SpriteRenderer sprite in target.GetComponentsInChildren<SpriteRenderer>())
        {
            sprite.material = stars ? m_Outline : m_Plain;
        }
    }
}
