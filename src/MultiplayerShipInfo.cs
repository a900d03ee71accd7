/*
 * Identifies a chosen multiplayer ship by id, local index, uid and save string, with -1 as unset
 * index and uid.
 */
using System;
using UnityEngine;

[Serializable]
public class MultiplayerShipInfo
{
	public int id;
	public int localIndex;
	public int uid;
	public string save;
	
	public MultiplayerShipInfo()
	{
		localIndex = -1;
		uid = -1;
	}
	
	public virtual void Copy( MultiplayerShipInfo val )
	{
		id = val.id;
		localIndex = val.localIndex;
		uid = val.uid;
		save = val.save;
	}
}
