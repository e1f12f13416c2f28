using UnityEngine;

public static class Hues
{
	
	// the actual colors used
	
	private static Color32[] solids;
	
	private static Color32[] clears;
	
	/// <summary>
	/// The table is built on first use and indexed by the integer value of the hue, so enum order
	/// must match these entries.
	/// </summary>
	public static Color32 GetSolid(Hue hue) //get solid colors based on the hue
	{
		if(solids == null)
		{
			solids = new Color32[9];
			solids[0] = new Color32(255, 255, 255, 255);	// white
			solids[1] = new Color32(192, 0, 64, 255);		// red
			solids[2] = new Color32(224, 96, 0, 255);		// orange
			solids[3] = new Color32(255, 255, 0, 255);		// yellow
			solids[4] = new Color32(0, 160, 0, 255);		// green
			solids[5] = new Color32(0, 0, 255, 255);		// blue
			solids[6] = new Color32(255, 0, 255, 255);		// purple
			solids[7] = new Color32(16, 16, 16, 255);		// black
			solids[8] = new Color32(255, 255, 255, 255);	// special
		}
		
		return solids[(int) hue];
	}
	
	public static Color32 GetClear(Hue hue) //get transparent colors based on the hue
	{
		if(clears == null)
		{
			// Clear colours are the nine solids, with alpha set to 224 (about 88% opaque).
			clears = new Color32[9];
			
			for(int i = 0; i < 9; i++)
			{
				Color32 c = GetSolid((Hue) i);
				clears[i] = new Color32(c.r, c.g, c.b, 224);
			}
			
		}
		
		return clears[(int) hue];
	}
	
	public static string HueName(int i)
	{
		return ((Hue)i).ToString();
	}
	
}
