using UnityEngine;

/// <summary>
/// Fades its sprite in when the scene starts; glow or plain material by the Stars setting.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class FadeIn : MonoBehaviour
{
    private const float FADE_TIME = 1f;
    [SerializeField] private Material m_Glow, m_Plain;
    private SpriteRenderer m_Sprite;
    private float m_Alpha;

    private void Awake()
    {
        m_Sprite = GetComponent<SpriteRenderer>();
        SwitchShaders(SaveLoad.instance.settings.Stars);
    }

    private void Update()
    {
        if (m_Alpha < 1f)
        {
            m_Alpha = Mathf.Min(m_Alpha + Time.unscaledDeltaTime / FADE_TIME, 1f);
            Color color = m_Sprite.color;
            color.a = m_Alpha;
            m_Sprite.color = color;
        }
    }

    public void SwitchShaders(bool stars)
    {
        m_Sprite.material = stars ? m_Glow : m_Plain;
    }
}
