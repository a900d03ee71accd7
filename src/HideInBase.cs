/*
 * Waits one frame, then deactivates its object whenever the player is in a base.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class HideInBase : MonoBehaviour
{
    public virtual IEnumerator Start()
    {
        yield return null;
        if (Player.IsInBase()) gameObject.SetActive(false);
    }
}
