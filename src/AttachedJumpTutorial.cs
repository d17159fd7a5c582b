/*
 * Fades out the attached-jump hint when the player holds jump while attached and not colliding, or
 * once no platforms remain, and then disables itself.
 */
using UnityEngine;

public class AttachedJumpTutorial : MonoBehaviour
{
    [SerializeField]
    private ButtonFade m_AttachedJump;
    [SerializeField]
    private PlayerInput m_Input;
    [SerializeField]
    private PlayerMovement m_Player;

    void Update()
    {
        if (SceneData.instance.remainingPlatforms != 0)
        {
            if (!m_Player.collidedThisFrame && m_Player.attachedJump && m_Input.jumpHeld)
            {
                m_AttachedJump.FadeOut();
            }
        }
        else
        {
            m_AttachedJump.FadeOut();
            enabled = false;
        }
    }
}
