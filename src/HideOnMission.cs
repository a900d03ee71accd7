/*
 * Waits one frame, then destroys its object unless the player is in a base or town.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class HideOnMission : MonoBehaviour
{
    public virtual IEnumerator Start()
    {
        yield return null;
        if (!Player.IsInBaseOrTown()) Destroy(gameObject);
    }
}
