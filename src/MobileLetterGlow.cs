using UnityEngine;

/// <summary>
/// A title letter; its first child is the glow, shown only with the Stars setting on.
/// </summary>
public class MobileLetterGlow : MonoBehaviour
{
    private void Awake()
    {
        SetUpGlow(transform, SaveLoad.instance.settings.Stars);
    }

    public void SetUpGlow(Transform letter, bool stars)
    {
        letter.GetChild(0).gameObject.SetActive(stars);
    }
}
