using System;
using System.Collections.Generic;

/// <summary>
/// One port of the map's fleet list: its area (-1 at sea with the player) and the player's ships
/// there.
/// </summary>
[Serializable]
public class ShipsListPort
{
	public int area;
	public List<Manifest> ships = new List<Manifest>();
}
