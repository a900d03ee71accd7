/*
 * Gives the fort 200 HP, passes each hit that doesn't kill it on to one random child CannonFort,
 * and on death removes the cannons and spawns an explosion and then smoke. Start collects the
 * cannons after one second, and in town it removes them. Fort_Info reads IsAlive and GetHPp.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Fort : MonoBehaviour
{
    int HP = 200;
    public GameObject[] removeGO;
    bool exist = true;
    CannonFort[] cannons;

    public Transform explPivot;
    public GameObject expl, smoke;

    public virtual IEnumerator Start()
    {
        // The pivot is only a spawn pose for the explosion, so its marker is hidden.
        if (explPivot) explPivot.renderer.enabled = false;
        yield return new WaitForSeconds(1);
        foreach (GameObject go in removeGO) Destroy(go);
        Component[] can = GetComponentsInChildren(typeof(CannonFort));
        cannons = new CannonFort[can.Length];
        for (int i = 0; i < can.Length; i++) cannons[i] = (CannonFort)can[i];
        if (Player.IsInTown()) {
            // Destroyed cannons stay in the array, which is why Hit and Die test each entry first.
            foreach (CannonFort c in cannons) Destroy(c.gameObject);
        }
    }

    public virtual bool IsAlive() { return exist; }

    /// <summary>
    /// For example, 150 HP gives 0.75.
    /// </summary>
    public virtual float GetHPp() { return HP * 1f / 200; }

	public virtual void Hit (float damage)
	{
        if (!exist) return;
        // Damage is truncated, so a hit of 0.9 changes nothing.
        HP -= (int)damage;
        if (HP < 1) StartCoroutine(Die());
        else {
            int ind = Random.Range(0, cannons.Length);
            if (cannons[ind]) cannons[ind].Hit();
        }
    }

    public virtual IEnumerator Die()
    {
        // exist is cleared before the first yield, so later hits return at once.
        if (!exist) yield break;
        exist = false;
        HP = 0;
        foreach (CannonFort c in cannons) {
            if (c) Destroy(c.gameObject);
        }

        // The explosion object is removed after 5.8 seconds.
        if (explPivot) Destroy(Instantiate(expl, explPivot.position, explPivot.rotation), 5.8f);

        yield return new WaitForSeconds(1);

        GameObject go = (GameObject)Instantiate(smoke, transform.position, transform.rotation);
        Vector3 angles = go.transform.eulerAngles;
        // Pitch 270 turns the smoke's forward axis to point straight up.
        angles.x = 270;
        go.transform.eulerAngles = angles;
    }
}
