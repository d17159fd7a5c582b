using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades its text and images out on unscaled time, then deactivates its object.
/// </summary>
public class ButtonFade : MonoBehaviour
{
    private const float FADE_TIME = .5f;
    private float m_FadeStart = -1f;

    /// <summary>
    /// Calling it again while fading changes nothing.
    /// </summary>
    public void FadeOut()
    {
        if (m_FadeStart < 0)
        {
            m_FadeStart = Time.unscaledTime;
        }
    }

    private void Update()
    {
        if (m_FadeStart >= 0)
        {
            float alpha = 1f - (Time.unscaledTime - m_FadeStart) / FADE_TIME;
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
            {
                Color color = graphic.color;
                color.a = Mathf.Max(alpha, 0f);
                graphic.color = color;
            }
            if (alpha <= 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
