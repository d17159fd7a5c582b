using UnityEngine;

/// <summary>
/// Shows its glow object only with the Stars setting on.
/// </summary>
public class MobileGlowToggle : MonoBehaviour
{
    [SerializeField] private GameObject m_Glow;

    private void Awake()
    {
        Toggle(SaveLoad.instance.settings.Stars);
    }

    public void Toggle(bool stars)
    {
        m_Glow.SetActive(stars);
    }
}
