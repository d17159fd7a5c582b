using UnityEngine;

/// <summary>
/// Turns child particle systems on and off with this component and spreads one emission rate across
/// them.
/// </summary>
public class FallingStars : MonoBehaviour
{
    private const float DEFAULT_PER_WIDTH = 0.01f;

    [SerializeField] private bool splash = false;
    private ParticleSystem[] m_Particles;

    /// <summary>
    /// Unity calls Awake first on the same object, so m_Particles is already filled here.
    /// </summary>
    private void OnEnable ()
    {
        for (int i = 0; i < m_Particles.Length; i++)
        {
            m_Particles[i].gameObject.SetActive(true);
        }
    }
	
    private void OnDisable ()
    {
        for (int i = 0; i < m_Particles.Length; i++)
        {
            m_Particles[i].gameObject.SetActive(false);
        }
    }

    private void Awake ()
    {
        m_Particles = GetComponentsInChildren<ParticleSystem>();

        if (m_Particles.Length > 0)
        {
            SaveLoad.Settings settings = SaveLoad.instance.settings;
            if (!splash)
            {
                // The total rate scales with the first system's shape width and is split evenly,
                // e.g. 0.01 * 200 / 4 = 0.5 per system.
                float perSetRate = DEFAULT_PER_WIDTH * m_Particles[0].shape.scale.x / m_Particles.Length;
                foreach (ParticleSystem ps in m_Particles)
                {
                    ParticleSystem.EmissionModule pe = ps.emission;
                    ParticleSystem.MinMaxCurve pr = pe.rateOverTime;
                    pr.constant = perSetRate;
                    pe.rateOverTime = pr;
                }
            }

            // Setting enabled here skips OnEnable when off but never calls OnDisable, so the child
            // systems are hidden by calling it.
            enabled = settings.Stars;
            if (!enabled)
            {
                OnDisable();
            }
        }
    }
}
