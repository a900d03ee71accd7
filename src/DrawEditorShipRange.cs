/*
 * Draws a yellow wire sphere gizmo sized from the ship length, and destroys itself in Awake.
 */
using System;
using UnityEngine;

[Serializable]
public class DrawEditorShipRange : MonoBehaviour
{
    protected int length;

    protected int width;

    public DrawEditorShipRange()
    {
        length = 80;
        width = 20;
    }

    public virtual void Awake()
    {
        Destroy(this);
    }

    public virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        // This is integer division, so length 80 gives radius 40 and an odd length loses the half.
        Gizmos.DrawWireSphere(transform.position, length / 2);
    }

    public virtual void Main()
    {
    }
}
