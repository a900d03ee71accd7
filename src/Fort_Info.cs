/*
 * Shows the fort's HP fraction through the shader's _progress value on a marker above the fort,
 * turns it toward the camera, and removes it once the fort is dead; in town it removes itself at
 * once.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Fort_Info : MonoBehaviour
{
    float time;
    Fort fort;

    public virtual void Awake()
    {
        // The first refresh comes after Start's 2.9 s wait has found the fort.
        time = Time.time + 3f;
        renderer.material.SetFloat("_progress", 1);
        Vector3 pos = transform.position;
        // Parked out of view until Start places it.
        pos.y = -100;
        transform.position = pos;
    }

    public virtual IEnumerator Start()
    {
        if (Player.IsInTown()) {
            Destroy(gameObject);
            yield break;
        }
        yield return new WaitForSeconds(2.9f);
        GameObject fortGO = GameObject.Find("Fort");
        transform.position = fortGO.transform.position + Vector3.up * 55;
        fort = (Fort)fortGO.GetComponent(typeof(Fort));
    }

    public virtual void Update()
    {
        if (time > Time.time) return;
        // Refreshes at most every 0.1 seconds.
        time = Time.time + 0.1f;
        if (fort && fort.IsAlive()) {
            renderer.material.SetFloat("_progress", fort.GetHPp());
            transform.LookAt(CameraMovement.t);
        }
        if (fort && (!fort.IsAlive())) Destroy(gameObject);
    }
}
