using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A trigger collectible, one per level; touching it collects it once.
/// </summary>
public class Secret : MonoBehaviour
{
    [SerializeField] private Material m_Glow, m_Plain;
    [SerializeField] private Button m_LevelButton;                      //This level's button in the level select.
    [SerializeField] private ColorBlock m_SecretColor;

    private void Awake()
    {
        ToggleShaders(SaveLoad.instance.settings.Stars);
    }

    /// <summary>
    /// Stay fires on every step while the player overlaps. Deactivating the object makes the
    /// collection happen only once.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag == Phys.PLAYER_STRING)
        {
            SceneData.instance.SecretCollected();
            // Recolours this level's button to show that its secret was found.
            m_LevelButton.colors = m_SecretColor;
            gameObject.SetActive(false);
        }
    }

    public void ToggleShaders(bool stars)
    {
        GetComponent<SpriteRenderer>().material = stars ? m_Glow : m_Plain;
    }
}
