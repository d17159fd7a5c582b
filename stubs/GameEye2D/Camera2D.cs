// Replacement of the GameEye2D camera library: only the members the game calls, written from its
// callers.
using System.Collections.Generic;
using GameEye2D.Focus;
using UnityEngine;

/// <summary>
/// A 2D camera that frames its focuses: the action rect holds their focus points, and the view is
/// kept inside the camera limits.
/// </summary>
public class Camera2D : MonoBehaviour
{
    public List<Focus2D> focusArray = new List<Focus2D>();
    public float addedActionRectSpace;
    public Rect cameraLimits;

    public Camera gameCamera { get { return GetComponent<Camera>(); } }

    public float zoom
    {
        get { return gameCamera.orthographicSize; }
        set { gameCamera.orthographicSize = value; }
    }

    /// <summary>
    /// The camera's centre; setting it keeps the view inside the limits where the view fits.
    /// </summary>
    public Vector2 position2D
    {
        get { return transform.position; }
        set
        {
            Vector2 half = new Vector2(zoom * gameCamera.aspect, zoom);
            Vector2 min = cameraLimits.min + half, max = cameraLimits.max - half;
            value.x = min.x > max.x ? cameraLimits.center.x : Mathf.Clamp(value.x, min.x, max.x);
            value.y = min.y > max.y ? cameraLimits.center.y : Mathf.Clamp(value.y, min.y, max.y);
            transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
    }

    /// <summary>
    /// The rect around the enabled focuses' points, each pulled toward the camera by its influence,
    /// grown by addedActionRectSpace on each side and clipped to the limits.
    /// </summary>
    public Rect actionRect
    {
        get
        {
            Vector2 camera = position2D;
            Vector2 min = camera, max = camera;
            bool first = true;
            foreach (Focus2D focus in focusArray)
            {
                if (focus == null || !focus.isActiveAndEnabled)
                {
                    continue;
                }
                Vector2 point = camera + Vector2.Scale(focus.GetFocusPoint() - camera, focus.influence);
                min = first ? point : Vector2.Min(min, point);
                max = first ? point : Vector2.Max(max, point);
                first = false;
            }
            min = Vector2.Max(min - Vector2.one * addedActionRectSpace, cameraLimits.min);
            max = Vector2.Min(max + Vector2.one * addedActionRectSpace, cameraLimits.max);
            return new Rect(min, max - min);
        }
    }

    public void AddFocus(Focus2D focus)
    {
        if (!focusArray.Contains(focus))
        {
            focusArray.Add(focus);
        }
    }

    public void RemoveFocus(List<Focus2D> focuses)
    {
        foreach (Focus2D focus in focuses)
        {
            focusArray.Remove(focus);
        }
    }

    /// <summary>
    /// The zoom (orthographic size) that fits a world area of that size at the camera's aspect.
    /// </summary>
    public float WorldToZoom(Vector2 size)
    {
        return Mathf.Max(size.y, size.x / gameCamera.aspect) / 2f;
    }

    public Vector2 ClampToCameraLimits(Vector2 point)
    {
        return new Vector2(Mathf.Clamp(point.x, cameraLimits.xMin, cameraLimits.xMax), Mathf.Clamp(point.y, cameraLimits.yMin, cameraLimits.yMax));
    }
}
