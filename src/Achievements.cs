/*
 * Caches eight achievement flags read from Steamworks user stats in Prep. It then unlocks one by
 * flagging, setting and storing it, at most once and only after Prep has run.
 */
using UnityEngine;

public class Achievements {
	public static bool isLoaded = false;

	public static bool[] achieved = new bool[8];

	public static int count = 0;

	public static void Prep() {
		isLoaded = true;
		for(int i = 0; i < 8; i++) {
			Achievement achievement = (Achievement)i;
			Steamworks.SteamUserStats.GetAchievement(achievement.ToString (), out achieved[i]);
			Debug.Log(achievement + " " + achieved[i]);
			count += (achieved[i] ? 1 : 0);
		}
	}

	public static void SetAchievement(Achievement a) {
		if(isLoaded && !achieved[(int)a]) {
			achieved[(int)a] = true;
			Steamworks.SteamUserStats.SetAchievement(a.ToString());
			Steamworks.SteamUserStats.StoreStats();
		}
	}
}
