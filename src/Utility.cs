using UnityEngine;

public static class Utility {
	/// <summary>
	/// Children are detached before Destroy, as elsewhere in the game, so a rebuild under the same
	/// transform never meets the old ones.
	/// </summary>
	public static void DestroyChildren(Transform transform) {
		for(int i = transform.childCount - 1; i >= 0; i--) {
			GameObject child = transform.GetChild(i).gameObject;
			child.transform.parent = null;
			Object.Destroy(child);
		}
	}
}
