/*
 * Waits one frame, then destroys its object whenever the player is in a base or town.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class HideWhenNoRepairKit : MonoBehaviour
{
    public virtual IEnumerator Start()
    {
        yield return null;
        if (Player.IsInBaseOrTown()) Destroy(gameObject);
    }
}
