/*
 * Watches for the player leaving the camera area in LateUpdate. When that happens, it plays death
 * particles if Stars is on, disables the player through SceneData, plays the loss sound and hides
 * the player sprites. Afterwards it reloads the active scene once a short delay passes or the
 * player presses jump or movement input. Unscaled time keeps both the delay and the reload working
 * while the game is paused.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(SpriteRenderer))]
public class Respawn : MonoBehaviour
{
    [SerializeField]
    private Camera2D m_SceneCamera;

    /// <summary>
    /// Holds the delay until death is detected, then the absolute unscaled deadline.
    /// </summary>
    private float m_Timer = 0.5f;
    private bool m_Dying;
    [SerializeField]
    private ParticleSystem m_DeathParticles;
    private SpriteRenderer[] m_PlayerSprites;
    private Collider2D m_Collider;
    private PlayerInput m_Input;

    private const float OFF_SCREEN_THRESHOLD = 1.0f;

    void Start()
    {
        m_PlayerSprites = GetComponentsInChildren<SpriteRenderer>();
        m_Collider = GetComponent<Collider2D>();
        m_Input = GetComponentInParent<PlayerInput>();

        if (!SaveLoad.instance.settings.Stars)
        {
            m_DeathParticles.gameObject.SetActive(false);
        }
    }

    void LateUpdate()
    {
        if (!m_Dying)
        {
            Bounds bounds = m_Collider.bounds;
            Rect bigger = m_SceneCamera.cameraLimits;
            // Expands the camera limits by one unit on each side, so (0,0,20,10) becomes
            // (-1,-1,22,12).
            bigger = new Rect(bigger.x - OFF_SCREEN_THRESHOLD, bigger.y - OFF_SCREEN_THRESHOLD, bigger.size.x + (OFF_SCREEN_THRESHOLD * 2.0f), bigger.size.y + (OFF_SCREEN_THRESHOLD * 2.0f));
            Rect playerSpace = new Rect(new Vector2( bounds.min.x,bounds.min.y), new Vector2(bounds.size.x,bounds.size.y ));
            if (!playerSpace.Overlaps(bigger))
            {
                m_Dying = true;
                m_Timer += Time.unscaledTime;

                if (SaveLoad.instance.settings.Stars)
                {
                    Vector2 source = new Vector2(transform.position.x, transform.position.y);
                    // The particles start at the point of the camera limits closest to the player
                    // and face away from the player, back into view.
                    Vector2 center = m_SceneCamera.ClampToCameraLimits(source);
                    Vector2 direction = center - source;
                    m_DeathParticles.transform.position = center;
                    m_DeathParticles.transform.LookAt(center + direction);
                    m_DeathParticles.Play();
                }

                SceneData.instance.DisablePlayer();
                SoundPlayer.instance.Lose();
                foreach (SpriteRenderer sprite in m_PlayerSprites)
                {
                    sprite.enabled = false;
                }
            }
        }
        else
        {
            // Input is read from the parent PlayerInput, so a held jump or any movement skips the
            // rest of the delay.
            if (m_Timer < Time.unscaledTime || m_Input.jumpHeld || m_Input.input != Vector2.zero)
            {
                SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            }
        }
    }
}
