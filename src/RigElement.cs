using UnityEngine;

/// <summary>
/// A part of a ship's rig (a sail on its yard, a mast): the ropes that run from its markers
/// (ropeFrom) to others (ropeTo), which the ship has RopesBuilder mesh. Dynamic ropes follow a
/// swinging yard; static ones are meshed once.
/// </summary>
[System.Serializable]
public class RigElement : MonoBehaviour
{
	public Transform[] ropeFrom = new Transform[0];
	public Transform[] ropeTo = new Transform[0];
	public float ropeWidth = 0.05f;
	public bool dynamicRopes;
}
