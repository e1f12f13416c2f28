// Stand-in for Steamworks.NET and the Steam client behind it: one fixed user whose unlocked
// achievements are kept in steam_stats.txt in the working directory, and callbacks that arrive
// at the next RunCallbacks.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks {
	public struct CSteamID {
		public ulong m_SteamID;

		public CSteamID(ulong id) { m_SteamID = id; }

		public override string ToString() { return m_SteamID.ToString(); }
	}

	public struct SteamAPICall_t {
		public ulong m_SteamAPICall;
	}

	public struct GameOverlayActivated_t {
		public byte m_bActive;
	}

	public struct UserStatsReceived_t { }

	public static class SteamAPI {
		const string statsFile = "steam_stats.txt";
		static readonly Queue<object> callbacks = new Queue<object>();
		static readonly List<KeyValuePair<ulong, object>> results = new List<KeyValuePair<ulong, object>>();
		static ulong lastCall;
		internal static readonly List<Action<object>> callbackHandlers = new List<Action<object>>();
		internal static readonly Dictionary<ulong, Action<object>> resultHandlers = new Dictionary<ulong, Action<object>>();
		internal static HashSet<string> achieved;

		/// <summary>
		/// Always true in this stub; Steamworks.NET's Init returns false when no Steam client is
		/// running.
		/// </summary>
		public static bool Init() { return true; }

		public static void Shutdown() {
			callbacks.Clear();
			results.Clear();
			callbackHandlers.Clear();
			resultHandlers.Clear();
		}

		// Hands queued callbacks to every Callback of their type and finished calls to the CallResult set on them.
		public static void RunCallbacks() {
			while (callbacks.Count > 0) {
				object data = callbacks.Dequeue();
				foreach (Action<object> handler in callbackHandlers.ToArray()) {
					handler(data);
				}
			}
			foreach (KeyValuePair<ulong, object> result in results.ToArray()) {
				Action<object> handler;
				if (resultHandlers.TryGetValue(result.Key, out handler)) {
					results.Remove(result);
					resultHandlers.Remove(result.Key);
					handler(result.Value);
				}
			}
		}

		// The host's side: what the Steam client sends the game, such as GameOverlayActivated_t.
		public static void Post<T>(T callback) { callbacks.Enqueue(callback); }

		internal static SteamAPICall_t Finish(object result) {
			SteamAPICall_t call = new SteamAPICall_t { m_SteamAPICall = ++lastCall };
			results.Add(new KeyValuePair<ulong, object>(call.m_SteamAPICall, result));
			return call;
		}

		internal static void ReadStats() { achieved = new HashSet<string>(File.Exists(statsFile) ? File.ReadAllLines(statsFile) : new string[0]); }

		internal static void WriteStats() { File.WriteAllLines(statsFile, new List<string>(achieved).ToArray()); }
	}

	public static class SteamUser {
		/// <summary>
		/// The same fixed ID on every call in this stub, where Steam returns the signed-in user's
		/// ID.
		/// </summary>
		public static CSteamID GetSteamID() { return new CSteamID(76561197960287930UL); }
	}

	// Achievements can be read and set once the user's stats have been received.
	public static class SteamUserStats {
		public static SteamAPICall_t RequestUserStats(CSteamID user) {
			// Here the stats come from a local file and arrive at the next RunCallbacks, never
			// from Steam's servers.
			SteamAPI.ReadStats();
			return SteamAPI.Finish(new UserStatsReceived_t());
		}

		public static bool GetAchievement(string name, out bool isAchieved) {
			isAchieved = SteamAPI.achieved != null && SteamAPI.achieved.Contains(name);
			return SteamAPI.achieved != null;
		}

		public static bool SetAchievement(string name) {
			if (SteamAPI.achieved == null) {
				return false;
			}
			SteamAPI.achieved.Add(name);
			return true;
		}

		public static bool StoreStats() {
			if (SteamAPI.achieved == null) {
				return false;
			}
			SteamAPI.WriteStats();
			return true;
		}
	}

	public class Callback<T> {
		public delegate void DispatchDelegate(T param);

		public static Callback<T> Create(DispatchDelegate func) {
			SteamAPI.callbackHandlers.Add(data => {
				if (data is T) {
					func((T)data);
				}
			});
			return new Callback<T>();
		}
	}

	public class CallResult<T> {
		public delegate void APIDispatchDelegate(T param, bool bIOFailure);

		readonly APIDispatchDelegate func;

		CallResult(APIDispatchDelegate func) { this.func = func; }

		public static CallResult<T> Create(APIDispatchDelegate func) { return new CallResult<T>(func); }

		/// <summary>
		/// The result always arrives with bIOFailure false in this stub.
		/// </summary>
		public void Set(SteamAPICall_t call) { SteamAPI.resultHandlers[call.m_SteamAPICall] = data => func((T)data, false); }
	}
}
