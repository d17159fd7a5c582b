// Replacement of the GameEye2D camera library: the focuses a Camera2D frames.
using UnityEngine;

namespace GameEye2D.Focus
{
    public class Focus2D : MonoBehaviour
    {
        public Vector2 influence = Vector2.one;                         // How far the point pulls the camera, per axis.
        public Vector2 offset;

        public Vector2 position2D { get { return transform.position; } }

        public virtual Vector2 GetFocusPoint()
        {
            return position2D + offset;
        }
    }

    /// <summary>
    /// Leads its body by velocity times velocityToOffset.
    /// </summary>
    public class F_RigidBody2D : Focus2D
    {
        public Rigidbody2D body2D;
        public Vector2 velocityToOffset;

        public override Vector2 GetFocusPoint()
        {
            return position2D + offset + Vector2.Scale(body2D.velocity, velocityToOffset);
        }
    }
}
