using UnityEngine;
using Steamworks;

/// <summary>
/// Starts Steam once, on first use, on a GameObject of its own; its Update delivers Steam's
/// callbacks and call results, and Steam shuts down with it.
/// </summary>
public class SteamManager : MonoBehaviour {
	static SteamManager instance;

	bool isInitialized;

	public static bool Initialized {
		get {
			if(instance == null) {
				instance = new GameObject("SteamManager").AddComponent<SteamManager>();
			}
			return instance.isInitialized;
		}
	}

	void Awake() {
		isInitialized = SteamAPI.Init();
	}

	void Update() {
		if(isInitialized) {
			SteamAPI.RunCallbacks();
		}
	}

	void OnDestroy() {
		if(isInitialized) {
			SteamAPI.Shutdown();
		}
	}
}
