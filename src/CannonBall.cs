/*
 * Flies a fired shot forward, spins or weakens it each frame, and turns its first valid trigger
 * contact into damage and an explosion effect. Awake copies the static fireParty and damageMul, so
 * whoever fires must set them before Instantiate. Each way the ball ends spawns a timed effect and
 * destroys the ball.
 */
using UnityEngine;

[System.Serializable]
public class CannonBall:MonoBehaviour
{
    public hpType type;
    public float damage = 10;

    public GameObject waterExpl;
    public GameObject expl;
    public GameObject sailExpl;
    float rot;
    /// <summary>
    /// Shared by every ball, this holds the position of the most recent accepted hit and is written
    /// just before Hit is called.
    /// </summary>
    [System.NonSerialized]
    static public Vector3 hitPos;
    [System.NonSerialized]
    static public eParty fireParty;

    eParty party;
    [System.NonSerialized]
    static public float damageMul = 1;
    public void Awake()
    {
        damage *= damageMul;
        party = fireParty;
    }
	// Use this for initialization
    public void Start()
    {
        // Hull shots travel at 100 units per second along forward, and all other types travel at
        // 80.
        if (type == hpType.hull)
            rigidbody.velocity = transform.forward * 100;
        else
            rigidbody.velocity = transform.forward*80;

        if (!CameraMovement.Spyglass())
            transform.LookAt(CameraMovement.t);
        if (type == hpType.sail)
        {
            // The integer Range gives 555 to 998 degrees per second, and Range(0, 2) returns 0 or
            // 1, so the spin direction is a coin flip.
            rot = Random.Range(555, 999);
            if (Random.Range(0, 2) > 0)
                rot *= -1;
        }
    }
	
	// Update is called once per frame
    public void Update()
    {
        if (transform.position.y < -1)
            BumWater();
        if (type == hpType.sail)
            transform.Rotate(0, 0, Time.deltaTime * rot);
        else
            damage -= Time.deltaTime * damage / 2;
    }
    /// <summary>
    /// This latch makes the ball ignore further trigger contacts in the same frame, before the
    /// deferred Destroy takes effect.
    /// </summary>
    bool exit = false;
    public void BumWater()
    {
        Vector3 p = transform.position;
        p.y = 0.3f;
        Destroy(Instantiate(waterExpl, p, Quaternion.identity) as GameObject, 2.9f);
        Destroy(gameObject);
    }

    public void Bum()
    {
        Destroy(Instantiate(expl, transform.position, Quaternion.identity) as GameObject, 3);
        Destroy(gameObject);
    }

    public void BumSail()
    {
        Destroy(Instantiate(sailExpl, transform.position, Quaternion.identity) as GameObject, 3);
        Destroy(gameObject);
    }

    public void OnTriggerEnter(Collider other)
    {
        if (exit)
            return;
        exit = true;
        Ship_Collision hp = other.gameObject.GetComponent(typeof(Ship_Collision)) as Ship_Collision;
        if (hp)
        {
            if (hp.CanHit(party))
            {
                hitPos = transform.position;
                hp.Hit(damage, type,party);
                if (hp.type == hpType.sail)
                    BumSail();
                else
                    Bum();
            }
            else
            {
                // Reopening the latch lets a ball that passes through its own side's ship still
                // hit the next collider.
                exit = false;
                print("Skipped self hit");
            }
        }
        else
            Bum();
    }
}
