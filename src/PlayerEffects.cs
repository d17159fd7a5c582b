/*
 * Drives the player's jet particles and movement sound from PlayerMovement's physics step. Jet
 * chooses one side jet or the down jet from horizontal or rotation input and the body's tilt, and
 * stops them all when there is no input. Jump starts the jump jet and clears the stop timer.
 * EndJump arms a timer, and the first Jet call after it expires stops the jump jet. Until then,
 * Jet returns early, so no side or down jet can start over a running jump jet. The Stars setting
 * and SetJets switch the jet objects on or off; the burst particle objects start inactive.
 */
using UnityEngine;

public class PlayerEffects : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem m_JumpJet;
    [SerializeField]
    private ParticleSystem m_LeftJet;
    [SerializeField]
    private ParticleSystem m_RightJet;
    [SerializeField]
    private ParticleSystem m_DownJet;
    [SerializeField]
    private ParticleSystem m_JumpParticles;
    [SerializeField]
    private ParticleSystem m_LeftParticles;
    [SerializeField]
    private ParticleSystem m_RightParticles;
    [SerializeField]
    private ParticleSystem m_DownParticles;
    [SerializeField]
    private ParticleSystem m_Collision;

    /// <summary>
    /// Threshold on |transform.right.x| for side jets, and on Phys.Cos between the input side and
    /// transform.up for the down jet.
    /// </summary>
    private const float ANGLE_TO_JET = 0.35f;
    private const float ADDED_BRIGHTNESS = 0.5f;
    private const float END_JUMP_TIMER = 0.3f;

    /// <summary>
    /// Absolute Time.time when the jump jet should stop; -1 means not armed.
    /// </summary>
    private float m_EndJumpTimer = -1.0f;

    void Awake()
    {
        m_JumpParticles.gameObject.SetActive(false);
        m_LeftParticles.gameObject.SetActive(false);
        m_RightParticles.gameObject.SetActive(false);
        m_DownParticles.gameObject.SetActive(false);
        m_Collision.gameObject.SetActive(false);

        if (!SaveLoad.instance.settings.Stars)
        {
            m_JumpJet.gameObject.SetActive(false);
            m_LeftJet.gameObject.SetActive(false);
            m_RightJet.gameObject.SetActive(false);
            m_DownJet.gameObject.SetActive(false);
        }
    }

    public void Jet(float horizontal, float rotation, bool grounded)
    {
        if (m_JumpJet.isEmitting)
        {
            // Once the timer has expired, the jump jet stops and selection falls through to the
            // side and down jets below. While it is unset or still pending, the jump jet keeps
            // priority.
            if (m_EndJumpTimer > 0.0f && m_EndJumpTimer < Time.time)
            {
                m_EndJumpTimer = -1.0f;
                m_JumpJet.Stop();
                m_JumpParticles.Stop();
            }
            else
            {
                return;
            }
        }
        if (horizontal != 0.0f)
        {
            SoundPlayer.instance.Move();
            Vector3 right = transform.right;
            // The body is tilted less than fully sideways, for example upright with right = (1,0),
            // so the side jets are used.
            if (Mathf.Abs(right.x) > ANGLE_TO_JET)
            {
                if (!grounded)
                {
                    // In the air, input is flipped by the body's facing. With right.x = -0.9 and
                    // input 1, horizontal becomes -0.9 and the right jet fires. On the ground the
                    // raw input picks the jet.
                    horizontal *= transform.right.x;
                }
                // Each Play is paired with stops of the other jets, so at most one directional jet
                // runs.
                if (horizontal > 0.0f)
                {
                    if (!m_LeftJet.isPlaying)
                    {
                        m_LeftJet.Play();
                        m_RightJet.Stop();
                        m_DownJet.Stop();
                    }
                }
                else
                {
                    if (!m_RightJet.isPlaying)
                    {
                        m_LeftJet.Stop();
                        m_RightJet.Play();
                        m_DownJet.Stop();
                    }
                }
                return;
            }
            // The body is nearly on its side (|right.x| ≤ 0.35). The down jet fires only when the
            // input side lines up with transform.up; otherwise control reaches the no-input stop
            // below.
            if (Phys.Cos(new Vector2(Mathf.Sign(horizontal), 0.0f), transform.up) > ANGLE_TO_JET)
            {
                if (!m_DownJet.isPlaying)
                {
                    m_DownJet.Play();
                    EndSideJets();
                }
                return;
            }
        }
        else if (rotation != 0.0f)
        {
            SoundPlayer.instance.Move();
            if (rotation > 0.0f)
            {
                if (!m_LeftJet.isPlaying)
                {
                    m_LeftJet.Play();
                    m_RightJet.Stop();
                    m_DownJet.Stop();
                }
            }
            else
            {
                if (!m_RightJet.isPlaying)
                {
                    m_LeftJet.Stop();
                    m_RightJet.Play();
                    m_DownJet.Stop();
                }
            }
            return;
        }

        // Reached with no input, or with horizontal input that matched neither jet case: stops the
        // movement sound and every directional jet.
        SoundPlayer.instance.StopMove();
        EndSideJets();

        if (m_DownJet.isPlaying)
        {
            m_DownJet.Stop();
        }
    }

    public void Jump()
    {
        if (!m_JumpJet.isEmitting)
        {
            m_JumpJet.Play();
        }
        // Cancels any pending stop armed by EndJump, so a new jump keeps its jet running.
        m_EndJumpTimer = -1.0f;
        EndSideJets();
        SoundPlayer.instance.Jump();
    }

    /// <summary>
    /// Called every air step once jump is released or its influence window ends.
    /// </summary>
    public void EndJump()
    {
        // Only arms the timer while it is unset (Jump and Jet leave it at -1), so repeated calls
        // each frame do not keep pushing the stop time back.
        if (m_EndJumpTimer < 0.0f)
        {
            m_EndJumpTimer = Time.time + END_JUMP_TIMER;
        }
    }

    /// <summary>
    /// Stops only the left jet if it plays, else the right one; the pairing in Jet keeps at most
    /// one of them playing.
    /// </summary>
    private void EndSideJets()
    {
        if (m_LeftJet.isPlaying)
        {
            m_LeftJet.Stop();
        }
        else if (m_RightJet.isPlaying)
        {
            m_RightJet.Stop();
        }
    }

    /// <summary>
    /// Only the jet objects are toggled; the burst particle objects are left as they are.
    /// </summary>
    public void SetJets(bool stars)
    {
        m_JumpJet.gameObject.SetActive(stars);
        m_LeftJet.gameObject.SetActive(stars);
        m_RightJet.gameObject.SetActive(stars);
        m_DownJet.gameObject.SetActive(stars);        
    }

}
