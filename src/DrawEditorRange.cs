/*
 * Draws a yellow wire sphere gizmo in the editor to show a radius, and destroys itself in Awake so
 * it does nothing at runtime.
 */
using System;
using UnityEngine;

[Serializable]
public class DrawEditorRange : MonoBehaviour
{
    public float range;

    public GameObject rangeToObject;

    public DrawEditorRange()
    {
        range = 1f;
    }

    public virtual void Awake()
    {
        Destroy(this);
    }

    public virtual void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        var radius = range;
        // When a target object is set, its distance replaces range as the radius.
        if (rangeToObject) radius = (transform.position - rangeToObject.transform.position).magnitude;
        Gizmos.DrawWireSphere(transform.position, radius);
    }

    public virtual void Main()
    {
    }
}
