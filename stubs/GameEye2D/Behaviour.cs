// Replacement of the GameEye2D camera library: the camera behaviours. They run on unscaled time,
// so they also move the camera while the game is frozen, and only while enabled.
using UnityEngine;

namespace GameEye2D.Behaviour
{
    /// <summary>
    /// Moves the camera toward the centre of its action rect.
    /// </summary>
    [RequireComponent(typeof(Camera2D))]
    public class SmoothFollow : MonoBehaviour
    {
        private const float SPEED = 4f;

        private void LateUpdate()
        {
            Camera2D camera = GetComponent<Camera2D>();
            camera.position2D = Vector2.Lerp(camera.position2D, camera.actionRect.center, SPEED * Time.unscaledDeltaTime);
        }
    }

    /// <summary>
    /// Moves the zoom toward the one that fits the action rect, never below minimumZoom.
    /// </summary>
    [RequireComponent(typeof(Camera2D))]
    public class ZoomToFit : MonoBehaviour
    {
        private const float SPEED = 4f;
        public float minimumZoom = 10f;

        private void LateUpdate()
        {
            Camera2D camera = GetComponent<Camera2D>();
            float target = Mathf.Max(camera.WorldToZoom(camera.actionRect.size), minimumZoom);
            camera.zoom = Mathf.Lerp(camera.zoom, target, SPEED * Time.unscaledDeltaTime);
        }
    }

    /// <summary>
    /// Camera shake; the game only switches it on and off.
    /// </summary>
    public class Shake : MonoBehaviour { }
}
