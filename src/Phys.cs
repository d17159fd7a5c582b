/*
 * Holds shared constants plus helpers that return the cosine and sine of the unsigned angle
 * between two vectors.
 */
using UnityEngine;

public class Phys : MonoBehaviour
{
    public const string PLAYER_STRING = "Player";
    public const float PARTICLE_COLLISION_OFFSET = .5f;
	public static float Cos (Vector2 a, Vector2 b)
    {
        return Mathf.Cos(Vector2.Angle(a, b) * Mathf.Deg2Rad);
    }

    /// <summary>
    /// Vector2.Angle stays within 0 to 180 degrees, so this never returns a negative value.
    /// </summary>
    public static float Sin (Vector2 a, Vector2 b)
    {
        return Mathf.Sin(Vector2.Angle(a, b) * Mathf.Deg2Rad);
    }
}
