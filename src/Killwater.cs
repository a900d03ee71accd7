/*
 * Drives a ship's wake particles from its parent Ship. Start waits one frame, then either destroys
 * this object when the parent has no Ship or clones the right stern emitter, mirrors it across
 * local x and negates its start speed to form the left one. Each LateUpdate then points the side
 * emitters along the heading and scales every emission rate and start speed by the ship's speed.
 * After a jump of over 100 units in one frame, live particles in the right, left and center
 * systems are shifted by the same offset.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Killwater : MonoBehaviour
{
	public ParticleSystem bowRight;
	public ParticleSystem bowLeft;
	public ParticleSystem center;
	public ParticleSystem right;
	private ParticleSystem left;
	
	private Ship ship;
	private int speed;
	private Vector3 lastPos;

	public virtual IEnumerator Start()
	{
		yield return null;
		
		ship = (Ship)transform.parent.GetComponent(typeof(Ship));
		if (!ship) Destroy(gameObject);
		else
		{
			GameObject otherSide = (GameObject)Instantiate(right.gameObject, right.transform.position, right.transform.rotation);
			otherSide.transform.parent = transform;
			Vector3 pos = otherSide.transform.localPosition;
			// Mirror the clone across the local x axis so it sits on the opposite side.
			pos.x = otherSide.transform.localPosition.x * -1;
			otherSide.transform.localPosition = pos;
			left = (ParticleSystem)otherSide.GetComponent(typeof(ParticleSystem));
			speed = (int)left.startSpeed;
			left.startSpeed = left.startSpeed * -1;
			
			lastPos = transform.position;
		}
	}

	public virtual void LateUpdate()
	{
		if (!ship) return;

		float heading = Mathf.Deg2Rad * transform.eulerAngles.y;
		right.startRotation = heading;
		// Adding pi turns the left particles half a turn from the right ones.
		left.startRotation = heading + Mathf.PI;

		float shipSpeed = ship.GetSpeed();
		// A speed of 10 gives 5, and 125 for each bow emitter; below 2 the int cast already gives
		// 0.
		int rate = shipSpeed >= 0.4f ? (int)(shipSpeed / 2) : 0;
		right.emissionRate = rate;
		left.emissionRate = rate;
		center.emissionRate = rate;
		bowRight.emissionRate = rate * 25;
		bowLeft.emissionRate = rate * 25;
		right.startSpeed = shipSpeed / 32;
		left.startSpeed = -shipSpeed / 32;

		// A squared distance over 10000 means the object moved more than 100 units.
		if (!((lastPos - transform.position).sqrMagnitude <= 10000f))
		{
			MoveParticles(right, transform.position - lastPos);
			MoveParticles(left, transform.position - lastPos);
			MoveParticles(center, transform.position - lastPos);
		}
		lastPos = transform.position;
	}

	public ParticleSystem.Particle[] m_Particles;

	public virtual void MoveParticles(ParticleSystem m_System, Vector3 offset)
	{
		// One buffer serves all three systems and is only enlarged, never shrunk.
		if (m_Particles == null || m_Particles.Length < m_System.maxParticles)
			m_Particles = new ParticleSystem.Particle[m_System.maxParticles];

		int numParticlesAlive = m_System.GetParticles(m_Particles);

		for (int i = 0; i < numParticlesAlive; i++)
			m_Particles[i].position += offset;

		m_System.SetParticles(m_Particles, numParticlesAlive);
	}
}
