/*
 * Fires mortar balls from a ship. Awake and Start load the shared ball and muzzle-effect prefabs
 * once into static fields. Start then finds the nearest Ship up the parent chain and derives the
 * reload delay and damage multiplier from its upgrades. It registers with that ship only if
 * upgrade 24 is present, and otherwise destroys itself. Fire enforces the reload delay, passes
 * this mortar's damage and party to CannonBall_Mortar through static fields, and spawns a ball
 * with a small cycling spread. NetFire clears the timer first.
 */
using System;
using System.Diagnostics;
using Boo.Lang.Runtime;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using RuntimeServices = Boo.Lang.Runtime.RuntimeServices;

[Serializable]
public class Mortar : MonoBehaviour
{
	public Transform pos;

	[NonSerialized]
	public static GameObject shootM;

	[NonSerialized]
	public static GameObject ammoPrefab;

	private Ship ship;

	private float shootDelay = 2f;

	private float damageMul = 1f;

	[NonSerialized]
	public static int fired;

	private int timeShot;

	public virtual void Awake()
	{
		pos.gameObject.SetActive(false);
		if (!ammoPrefab)
		{
			ammoPrefab = (GameObject)Resources.Load("Ball_Mortar");
		}
	}

    public virtual void Start()
    {
        if (!shootM)
        {
            shootM = Resources.Load("Shoot_Mortar") as GameObject;
        }
        if (MultiplayerGame.instance)
        {
            // In multiplayer the configured delay is used only when it is longer than the current
            // 2 seconds.
            shootDelay = Mathf.Max(GameConfig.GetConfigValueAsFloat("MultiplayerMortarShootDelay"), shootDelay);
        }
        Transform parent;
        for (parent = base.transform.parent; parent != null; parent = parent.parent)
        {
            ship = (Ship) parent.gameObject.GetComponent(typeof (Ship));
            if (ship)
            {
                break;
            }
        }
        // With upgrade 25 the delay drops from 2 to 1.5 seconds and damage becomes 1.5 times.
        if (ship && ship.manifest.upgrade.Has(25))
        {
            shootDelay *= 0.75f;
            damageMul = 1.5f;
        }
        if (ship && Party.IsPlayer(ship.party))
        {
            // Upgrades 8 and 7 exclude each other: 7 shortens the delay only when 8 is absent.
            // Together with upgrade 25, upgrade 8 gives 1.5 × 1.2 = 1.8 damage.
            if (Player.upgrade.Has(8))
            {
                damageMul *= 1.2f;
            }
            else
            {
                if (Player.upgrade.Has(7))
                {
                    shootDelay *= 0.8f;
                }
            }
        }
        if (ship && ship.manifest.upgrade.Has(24))
        {
            ship.RegisterMortar(this);
        }
        else
        {
            // A mortar with no Ship above it is kept but never registered.
            if (ship)
            {
                Destroy(gameObject);
            }
        }
    }

	public virtual void Load()
	{
	}

	public virtual void Unload()
	{
		// The prefab is static, so this makes HasAmmo false for every mortar.
		ammoPrefab = null;
	}

	public virtual bool HasAmmo()
	{
		return ammoPrefab != null;
	}

	public virtual float GetFireProgress()
	{
		// A zero timeShot means no shot yet, so the mortar reports fully loaded. For example, with
		// a 2 second delay, a shot at 10 and a time of 11, progress is 0.5.
		if (timeShot != 0)
		{
			return Mathf.Min((Time.time - timeShot) / shootDelay, 1f);
		}
		return 1f;
	}

    public virtual bool Fire()
    {
        if (timeShot + shootDelay > Time.time)
        {
            return false;
        }
        timeShot = (int) Time.time;
        float cameraDistanceSqr = (CameraMovement.t.position - transform.position).sqrMagnitude;
        // The shared values are set just before the ball is instantiated.
        CannonBall_Mortar.damageMul = damageMul;
        CannonBall_Mortar.fireParty = ship.party;
        GameObject ball = (GameObject) Instantiate(ammoPrefab, pos.position, Quaternion.identity);
        GameObject shootEffect;
        Vector3 eulerAngles = ball.transform.eulerAngles;
        // Yaw is offset by fired % 5 − 2, which cycles through −2 to +2 degrees around the ship's
        // mortar angle.
        eulerAngles.y = ship.transform.eulerAngles.y + ship.GetMortarAngle() - 2 + (fired%5);
        ball.transform.eulerAngles = eulerAngles;
        Vector3 localEulerAngles = ball.transform.localEulerAngles;
        // Pitch cycles through −66, −64 and −62 degrees.
        localEulerAngles.x = -66 + ((fired%3)*2);
        ball.transform.localEulerAngles = localEulerAngles;
        fired++;
        shootEffect = (GameObject) Instantiate(shootM, pos.position, pos.rotation);
        shootEffect.transform.parent = transform;
        Destroy(shootEffect, 11);
        return true;
    }

	public virtual void NetFire()
	{
		// With timeShot at 0, the delay check passes whenever Time.time is at least shootDelay.
		timeShot = 0;
		Fire();
	}

	public virtual void DestroyNow()
	{
		gameObject.SetActive(false);
		Destroy(gameObject);
	}

	public virtual void Main()
	{
	}
}
