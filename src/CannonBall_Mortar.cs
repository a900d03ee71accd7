/*
 * Launches a lobbed shell whose trigger collider stays off until it starts falling, then turns its
 * first contact into damage and an explosion. Awake reads the static fireParty and damageMul, so
 * they must be set before spawning, and ship hits write CannonBall.hitPos. This shell has no party
 * check and no damage decay, and objects that are not ships get a Hit message instead.
 */
using UnityEngine;

[System.Serializable]
public class CannonBall_Mortar : MonoBehaviour
{
    public hpType type;
    public float damage = 10;
    public GameObject waterExpl;
    public GameObject expl;
    public GameObject sailExpl;
    
    public SphereCollider sc;
    float rot;
    [System.NonSerialized]
    static public eParty fireParty;
    
    eParty party;
    [System.NonSerialized]
    static public float damageMul = 1;
    public void Awake()
    {
        sc.enabled = false;
        damage *= damageMul;
        party = fireParty;
    }
	// Use this for initialization
    public void Start()
    {
        // The shell starts 5 units ahead of its spawn point and then launches at 45 units per
        // second.
        transform.position = transform.position + transform.forward * 5;
        rigidbody.velocity = transform.forward*45;
        transform.LookAt(CameraMovement.t);
    }
	
	// Update is called once per frame
    public void Update()
    {
        // The collider turns on only once vertical velocity goes negative, so the shell cannot
        // trigger on anything while it is still climbing.
        if(!sc.enabled)
            if (rigidbody.velocity.y < 0)
                sc.enabled = true;
        if (transform.position.y < -1)
            BumWater();
    }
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
            CannonBall.hitPos = transform.position;
            hp.Hit(damage, type,party);
            if (hp.type == hpType.sail)
                BumSail();
            else
                Bum();
        }
        else
        {
            // Objects that are not ships can still take damage through a Hit method, and
            // DontRequireReceiver stops objects without one from raising an error.
            other.gameObject.SendMessage("Hit", damage, SendMessageOptions.DontRequireReceiver);
            Bum();
        }
    }
}
