/*
 * Holds the player's input state in settable properties that other components read and write; for
 * example, PlayerMovement clears jump once it has used it. Its own Update only handles the pause
 * and splash check and a one-frame disableInput flag.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour
{

    private Vector2 m_Input;
    private float m_Rotate;
    private bool m_Jump;
    private bool m_JumpHeld;
    private bool m_Restart;
    private bool m_Pause;
    private bool m_Skip;
    private bool m_DisableInput;
    private bool m_ZoomOut;

    /// <summary>
    /// While true, Update returns before touching disableInput.
    /// </summary>
    public bool splash = false;

    public Vector2 input      { get { return m_Input;      } set { m_Input     = value; } }
    public bool    jump       { get { return m_Jump;       } set { m_Jump      = value; } }
    public bool    jumpHeld   { get { return m_JumpHeld;   } set { m_JumpHeld  = value; } }
    public float   rotate     { get { return m_Rotate;     } set { m_Rotate    = value; } }
    public bool    restart    { get { return m_Restart;    } set { m_Restart   = value; } }
    public bool    pause      { get { return m_Pause;      } set { m_Pause     = value; } }
    public bool    skip       { get { return m_Skip;      } set { m_Skip     = value; } }
    public bool    zoomout    { get { return m_ZoomOut;      } set { m_ZoomOut     = value; } }
    public bool    disableInput {get { return m_DisableInput; } set { m_DisableInput = value; } }

    /// <summary>
    /// The component disables itself on start, so Update runs only after another component sets
    /// enabled back to true.
    /// </summary>
    void Start()
    {
        enabled = false;
    }

    void Update()
    {
        // A zero time scale (paused) or splash skips the frame, and a set disableInput then stays
        // set.
        if (Time.timeScale == 0 || splash)
        {
            return;
        }

        // disableInput is consumed: it is cleared after one frame that returns early.
        if (disableInput)
        {
            disableInput = false;
            return;
        }
    }
}
