/*
 * Keeps one sound player across scene loads. The first Awake claims the static instance and starts
 * the music, and later copies destroy themselves without marking their object to persist. Effects
 * play as one-shots on a shared source, while the move sound plays on its own source. Both play
 * only while soundEffectsEnabled is set, and the effects volume also sets the move source.
 */
using UnityEngine;

/// <summary>
/// Persistent single instance for music and sound effects. Must wake before SaveLoad.
/// </summary>
public class SoundPlayer : MonoBehaviour
{
    public static SoundPlayer instance;

    [SerializeField] private AudioSource m_Music, m_Effects, m_MoveSource;
    [SerializeField] private AudioClip m_Jump, m_Lose, m_Highlight, m_Select;
    /// <summary>
    /// False until something sets it, so effects and the move sound stay silent until then.
    /// </summary>
    public bool soundEffectsEnabled;

    private void Awake()
    {
        // As SaveLoad: the first instance survives scene loads, later copies destroy themselves.
        if (instance == null)
        {
            instance = this;
            m_Music.Play();
        }
        else if (instance != this)
        {
            enabled = false;
            Destroy(gameObject);
            // Returning here skips DontDestroyOnLoad for the copy being destroyed.
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    public void SetMusicVolume(float volume)
    {
        m_Music.volume = volume;
    }

    public void SetEffectsVolume(float volume)
    {
        m_Effects.volume = volume;
        m_MoveSource.volume = volume;
    }

    public void Move()
    {
        // Only starts the move source when it is not already playing, so it can be called every
        // frame without restarting it.
        if (soundEffectsEnabled && !m_MoveSource.isPlaying)
        {
            m_MoveSource.Play();
        }
    }

    public void StopMove()
    {
        // Stops the move sound even when effects are switched off.
        m_MoveSource.Stop();
    }

    public void Jump()
    {
        PlayEffect(m_Jump);
    }

    public void Lose()
    {
        PlayEffect(m_Lose);
    }

    public void Highlight()
    {
        PlayEffect(m_Highlight);
    }

    public void Select()
    {
        PlayEffect(m_Select);
    }

    private void PlayEffect(AudioClip clip)
    {
        if (soundEffectsEnabled)
        {
            // PlayOneShot lets several effects overlap on the same source.
            m_Effects.PlayOneShot(clip);
        }
    }
}
