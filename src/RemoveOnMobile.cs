/*
 * Deactivates its own game object as soon as Awake runs.
 */
using UnityEngine;

public class RemoveOnMobile : MonoBehaviour
{
	void Awake ()
    {
        gameObject.SetActive(false);
    }
}
