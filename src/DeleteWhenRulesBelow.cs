/*
 * On Start, destroys its game object when the game rules version is below rulesVersion (default
 * 1).
 */
using System;
using UnityEngine;

[Serializable]
public class DeleteWhenRulesBelow : MonoBehaviour
{
	
	public int rulesVersion;
	
	public DeleteWhenRulesBelow()
	{
		rulesVersion = 1;
	}
	
	public virtual void Start()
	{
		if (Player.special.GetGameRulesVersion() < rulesVersion) Destroy(gameObject);
	}
}
