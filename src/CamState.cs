using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Camera2D))]
[RequireComponent(typeof(GameEye2D.Behaviour.Shake))]
public class CamState : MonoBehaviour
{
    private Camera2D m_Camera;                                          //Attached to self.

    [SerializeField]
    private GameMenu m_Menu;
    [SerializeField]
    private GameEye2D.Behaviour.SmoothFollow m_Follow;
    [SerializeField]
    private GameEye2D.Behaviour.SmoothFollow m_PausedFollow;            //This fades to the pause position.
    [SerializeField]
    private GameEye2D.Behaviour.ZoomToFit m_Zoom;
    [SerializeField]
    private GameEye2D.Behaviour.ZoomToFit m_PausedZoom;                 //This fades to the pause zoom.
    [SerializeField]
    private PlayerInput m_Input;

    private GameEye2D.Behaviour.Shake m_Shake;




    private const float OUT_OF_CAMERA_THRESHOLD = 3f;                   //For camera bounds.
    private const float RECT_ADDED_ZOOMED     = 10f;                    //We keep track of how much to default value to make our life more easy.
    private const float RECT_ADDED_DEFAULT    = 15f;
    private Vector2 FINAL_INFLUENCE = new Vector2(0.35f, 0.35f);        //The last blocks will look at each other.

    private List<GameEye2D.Focus.Focus2D> m_RemainingPlatforms;
    private List<GameEye2D.Focus.Focus2D> m_AllPlatforms;

    public const float CAMERA_TIMER = 0.5f;                             //For the time take to pan at the beginning.
    public const float RESPAWN_TIMER = 0.35f;
    private const float CHECK_TIMER = 2f;                               //Checking if platform is in the camera.
    private bool m_CurrentLevel;                                        //Do we have access to the level beaten count?
    private bool m_Skip;                                                //Our camera flow path needs this.
    private const float MOBILE_WIN_ZOOM = 24f;
    private const float MOBILE_ADDED_SPACE = 12f;

    /// <summary>
    /// Starting true makes the UnPause call at the end of the intro run its body. Pause does
    /// nothing until then.
    /// </summary>
    private bool m_ZoomedOut = true;                                     //Flag for zooming out for pausing.
    private enum State
    {
        FirstFrame,
        Start,
        Zoom,
        Done,
        Respawn,
    }
    private State m_State;                                              //Are we done with this zoom animation on start?
    private float m_Timer = CAMERA_TIMER * 7f;                          //Timer for the intro animation.


    private void Awake()
    {
        m_Shake = GetComponent<GameEye2D.Behaviour.Shake>();
        m_Camera = GetComponent<Camera2D>();
        m_Camera.addedActionRectSpace = MOBILE_ADDED_SPACE;

        //Do we want the flow of the starting camera on or off?
        if (SceneData.instance == null)
        {
            m_CurrentLevel = false;
        }
        else
        {
            m_CurrentLevel = SceneData.instance.IsCurrentLevel();
        }
        
        //Pause the game while the camera intro plays.
        Time.timeScale = 0;

        m_AllPlatforms = new List<GameEye2D.Focus.Focus2D>();
        m_AllPlatforms.AddRange(m_Camera.focusArray);
        m_RemainingPlatforms = new List<GameEye2D.Focus.Focus2D>();

        //Remove the player from the platform list; the player is tagged "Player".
        for (int i = 0; i < m_AllPlatforms.Count; i++)
        {
            // Only the first focus tagged "Player" is removed. The break is required because
            // RemoveAt shifts later indices.
            if (m_AllPlatforms[i].tag == Phys.PLAYER_STRING)
            {
                m_AllPlatforms.RemoveAt(i);
                break;
            }
        }
        m_RemainingPlatforms.AddRange(m_AllPlatforms);

        m_Skip = m_CurrentLevel;

        //Check if we play the intro or not.
        if (!m_Skip)
        {
            //Pan to the center of the level.
            m_Camera.addedActionRectSpace = RECT_ADDED_ZOOMED;
            m_Camera.position2D = m_Camera.actionRect.center;
            // The zoom never goes below the follow zoom's minimum.
            m_Camera.zoom = Mathf.Max(m_Camera.WorldToZoom(m_Camera.actionRect.size), m_Zoom.minimumZoom); //The max.
        }

        //Remove the remaining platorms for safety.
        m_Camera.RemoveFocus(m_RemainingPlatforms);

        //Finish up.
        if (m_Skip)
        {
            m_Camera.addedActionRectSpace = RECT_ADDED_DEFAULT;
            m_Camera.zoom = m_Zoom.minimumZoom;
            m_Camera.position2D = m_Camera.actionRect.center;

            // A skipped intro replaces the 3.5 second intro delay with the short respawn delay.
            m_Timer = RESPAWN_TIMER;

        }
     
    }

    private void Update()
    {
        switch (m_State)
        {
            case State.FirstFrame: //Zoom and load main menu.
                if (m_Skip)
                {
                    m_State = State.Respawn;
                }
                else
                {
                    m_State = State.Start;
                }
                // The relative delay becomes an absolute deadline on unscaled time, because
                // timeScale is 0 during the intro. The intro waits 3.5 seconds; a skipped intro
                // waits 0.35.
                m_Timer += Time.unscaledTime;
                break;
            case State.Start: 
                if (Time.unscaledTime > m_Timer || m_Input.skip) //Zoom on the level.
                {
                    // The skip is consumed here so it does not carry over to later input.
                    m_Input.skip = false;
                    m_Timer = Time.unscaledTime + CAMERA_TIMER;
                    m_State = State.Zoom;
                    m_PausedFollow.enabled = true;
                    m_PausedZoom.enabled = true;
                }
                break;
           case State.Zoom: 
           case State.Respawn:
                if (Time.unscaledTime > m_Timer) //Finish zoom and start the game.
                {
                    m_State = State.Done;
                    Time.timeScale = 1;
                    UnPause();
                    m_Menu.enabled = true;
                    // The first view check runs 2 seconds after play starts.
                    m_Timer = Time.time + CHECK_TIMER;
                }
                break;

            //Once done with the intial, begin correcting camera if it goes out of view.
            case State.Done:
                if(m_Timer < Time.time)
                {
                    if (m_ZoomedOut)
                    {
                        // Returning before the timer is reset means the check is retried every
                        // frame until the camera is unpaused.
                        return;
                    }

                    m_Timer = Time.time + CHECK_TIMER;

                    // With one block or none left, the scan is skipped and the camera always
                    // focuses on the blocks.
                    if(SceneData.instance.remainingPlatforms > 1)
                    {
                        for (int i = 0; i < m_RemainingPlatforms.Count; i++)
                        {
                            if(IsInCameraView(m_RemainingPlatforms[i].position2D))
                            {
                                // One block inside the view is enough to drop all block focuses
                                // and follow only the player.
                                FocusPlayer();
                                return;
                            }
                        }
                    }
                    FocusBlocks();
                }
                break;
        }
    }

    private bool IsInCameraView(Vector2 position)
    {
        Vector2 diff = position - m_Camera.position2D;
        // The 3 unit threshold lets a block sit up to 3 units past the bounds. For example, with
        // minimumZoom 10 and aspect 1.6, it passes while |dx| < 19 and |dy| < 13.
        return Mathf.Abs(diff.x) - OUT_OF_CAMERA_THRESHOLD < (m_Zoom.minimumZoom * m_Camera.gameCamera.aspect)
        && Mathf.Abs(diff.y) - OUT_OF_CAMERA_THRESHOLD < m_Zoom.minimumZoom;
    }

    //Grab the platforms and put them in camera, and fix up the camera to the current area and pan the camera there.
    public void Pause()
    {
        if(!m_ZoomedOut)
        {
            m_Camera.addedActionRectSpace = RECT_ADDED_ZOOMED;
            m_ZoomedOut = true;
            
            //Add in all the platforms remaining in the camera.
            if (m_RemainingPlatforms.Count != 0)
            {
                for (int i = 0; i < m_RemainingPlatforms.Count; i++)
                {
                    // Full influence overrides any fraction set by FocusBlocks, so paused framing
                    // weights every block equally.
                    m_RemainingPlatforms[i].influence = Vector2.one;
                    m_Camera.AddFocus(m_RemainingPlatforms[i]);
                }
            }

            //Zoom and pan
            m_PausedFollow.enabled = true;
            m_PausedZoom.enabled = true;
            m_Follow.enabled = false;
            m_Zoom.enabled = false;
            m_Shake.enabled = false;
        }
    }

    //The opposite.
    public void UnPause()
    {
        
        if(m_ZoomedOut)
        {
            m_Camera.addedActionRectSpace = RECT_ADDED_DEFAULT;
            m_ZoomedOut = false;

            if(m_RemainingPlatforms.Count == 1)
            {
                // The last block keeps its focus at reduced influence instead of being removed.
                m_RemainingPlatforms[0].influence = FINAL_INFLUENCE;
            }
            else
            {
                m_Camera.RemoveFocus(m_RemainingPlatforms);
            }
                

            m_PausedFollow.enabled = false;
            m_PausedZoom.enabled = false;
            m_Follow.enabled = true;
            m_Zoom.enabled = true;
            m_Shake.enabled = true;
        }
       
    }

    public void RemoveFromViewCheck(GameEye2D.Focus.Focus2D platform)
    {
        // This only stops tracking the block. Any focus the camera already holds on it is left in
        // place.
        m_RemainingPlatforms.Remove(platform);
    }

    //Just focus on the player.
    public void FocusPlayer()
    {
        m_Camera.RemoveFocus(m_RemainingPlatforms);
    }

    //Focus on all the objects equally.
    public void FocusBlocks()
    {
        if (m_RemainingPlatforms.Count == 0)
        {
            return;
        }
        m_Camera.RemoveFocus(m_RemainingPlatforms);

        // The total influence stays at 0.35, so 4 blocks get 0.0875 each. The empty check above
        // prevents division by zero.
        Vector2 influence = FINAL_INFLUENCE / m_RemainingPlatforms.Count;
        for (int i = 0; i < m_RemainingPlatforms.Count; i++)
        {
            m_RemainingPlatforms[i].influence = influence;
            m_Camera.AddFocus(m_RemainingPlatforms[i]);
        }
    }

    public void Win()
    {
        // Win swaps the margin for a 24 unit frame and drops all block focuses.
        m_Camera.addedActionRectSpace = MOBILE_WIN_ZOOM;
        FocusPlayer();
    }
}
