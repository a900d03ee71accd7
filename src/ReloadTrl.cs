/*
 * Declares a component type that has no fields and no methods.
 */
using UnityEngine;

public class ReloadTrl : MonoBehaviour {
	
}
