/*
 * Builds a per-base summary table spread over several TextMesh columns: base names, ship counts,
 * building counts and weekly production for each cargo type. Every listed base adds exactly one
 * row to every column, so the columns stay lined up. After the base rows come a ships-in-towns row
 * and a totals row. Crew payment and found hidden ports are appended as the last lines of the name
 * column.
 */
using UnityEngine;

[System.Serializable]
public class Window_Overview : MonoBehaviour
{
	public TextMesh text;
	public TextMesh text2;
	public TextMesh text3;
	public TextMesh text4;
	
	public TextMesh[] prod;
	// What each prod column counts: the goods and the gold that buildings produce.
	private static eCargo[] prodCargo = { eCargo.wood, eCargo.sailCloth, eCargo.cotton, eCargo.rum, eCargo.ball, eCargo.tGold };

	public void OnEnable()
	{
		PrintOverview();
	}
	
	public void PrintOverview()
	{
		Manifest[] manifests = Player.manifest;
		text.text = Trl.Get("tBaseName")+"\n\n\n";
		text2.text = Trl.Get("tProductionPerWeek")+"\n\n\n";
		text3.text = Trl.Get("tShips")+"\n\n\n";
		text4.text = Trl.Get("tBuildings")+"\n\n\n";
		
		for (int j = 0; j<6; j++)
			prod[j].text = "";
		
		int[] counter1 = new int[6];
		int[] totalProd = new int[6];
		int totalShips = 0;
		int totalBuildings = 0;
		for (int j = 0; j<6; j++) totalProd[j] = 0;
		// Visits the regular area ids 0 to maxBaseArea inclusive, then one extra step per entry in
		// extraBasesRewards; e.g. maxBaseArea 3 with two rewards gives s = 0..5.
		for (int s = 0; s <= Player.maxBaseArea + Player.extraBasesRewards.Count; s++)
		{
			int id;
			// Beyond the regular range, s becomes an index into extraBasesRewards: with
			// maxBaseArea 3, s 4 reads element 0 and s 5 reads element 1.
			if (s <= Player.maxBaseArea) id = s;
			else id = Player.extraBasesRewards[s-(Player.maxBaseArea+1)];
			Location loc = Map.GetLocation(id);
			// An id with no location writes nothing to any column, which keeps the rows of all
			// columns aligned.
			if (loc)
			{
				if (Player.area == id)
					text.text += "* "+loc.lName+"\n";
				else
					text.text += loc.lName+"\n";
				
				int buildingCounter = 0; 
				int shipCounter = 0;
				// Per-base counters are cleared for each base, while totalProd carries the sums
				// across all bases.
				for (int j = 0; j<6; j++) counter1[j] = 0;
				// Each non-null manifest in this area counts either as a ship or as a building;
				// only buildings add production.
				for (int j = 0; j<manifests.Length; j++)
				if (manifests[j] != null && manifests[j].area == id)
				{
					if (manifests[j].IsShip())
					{
						shipCounter++;
						totalShips++;
					}
					else
					{
						buildingCounter++;
						totalBuildings++;
						for (int k = 0; k<6; k++)
							counter1[k] += BData.ProdAmountOfType(manifests[j], (int)prodCargo[k]);
					}
				}
				for (int j = 0; j<6; j++)
				{
					prod[j].text += ""+counter1[j]+"\n";
					totalProd[j] += counter1[j];
				}
				// The production header column only gets a blank line, so its rows stay in step
				// with the value columns.
				text2.text += "\n";
				text4.text += ""+buildingCounter+"\n";
				text3.text += ""+shipCounter+"\n";
			}
		}
		
		// These blank lines fill the ships-in-towns row, which only the name and ship columns use.
		for (int j = 0; j<6; j++)
			prod[j].text += "\n";
		text2.text += "\n";
		text4.text += "\n";
		text.text += Trl.Get("tShipsInTowns")+"\n";
		text3.text += ""+Player.ShipsInTownsCount()+"\n";
		text.text += "_____________________________________________________________\n";
		text.text += Trl.Get("tSum")+":\n";
		text4.text += "\n"+totalBuildings+"\n";
		// The ship sum is taken from Player.TotalShipsCount, not from the totalShips tally counted
		// above.
		text3.text += "\n"+Player.TotalShipsCount()+"\n";
		for (int j = 0; j<6; j++)
			prod[j].text += "\n"+totalProd[j]+"\n";
		
		text.text += "\n"+Trl.Get("tCrewPaymentPerWeek")+" "+Player.GetCrewPayment();
		text.text += "\n"+Trl.Get("tFountHiddenPorts")+" "+Player.TownsFound()+" / "+Map.hiddenTownsCount;
	}
}
