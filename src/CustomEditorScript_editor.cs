/*
 * An empty component with no fields or behaviour of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomEditorScript_editor : MonoBehaviour
{
	
	public CustomEditorScript_editor()
	{
	}
}
