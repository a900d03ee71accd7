/*
 * Serializable record of one ship on an independent mission: its scheduling days and total gold
 * earned.
 */
using System;

[Serializable]
public class IndependentMissionShip
{
	public int shipUID;

	public eIndependentMissionType missionType;

	public int startDay;

	public int lastEarningsDay;

	public int nextEarningsDay;

	public int returnDay;

	public int returnToArea;

	public int totalEarningsGold;
}
