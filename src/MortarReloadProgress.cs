/*
 * Each frame, sets the material's _ProgressPos to the main texture's x offset plus reload progress
 * times its x scale. For example, offset 0.25, scale 0.5 and progress 0.5 give 0.5. Progress is 1
 * outside multiplayer or without a ship and mortar.
 */
using System;
using UnityEngine;

[Serializable]
public class MortarReloadProgress : MonoBehaviour
{
	public virtual void Start()
	{
	}

    public virtual void LateUpdate()
    {
        float progress;
        if (!MultiplayerGame.instance || !ShipControl.GetShip() || !ShipControl.GetShip().GetMortar())
        {
            progress = 1f;
        }
        else
        {
            progress = ShipControl.GetShip().GetMortar().GetFireProgress();
        }
        renderer.material.SetFloat("_ProgressPos", renderer.material.GetTextureOffset("_MainTex").x + (progress*renderer.material.GetTextureScale("_MainTex").x));
    }

	public virtual void Main()
	{
	}
}
