/*
 * Records hull, sail and crew damage dealt by one party.
 */
using System;
using UnityEngine;

[Serializable]
public class ReceivedMultiDamage
{
	public eParty byParty;
	public float hull;	
	public float sail;	
	public float crew;
}
