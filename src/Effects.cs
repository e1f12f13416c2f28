/*
 * Fades short-lived effect objects kept in one list. Detonation balls and create/destroy rings are
 * spawned under Main.effects and tagged by GameObject name. Render picks each one's fade speed
 * from that name and destroys it when its alpha runs out. Objects with any other name stay listed
 * unfaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Effects {
	private static LinkedList<GameObject> effects = new LinkedList<GameObject>();

	/// <summary>
	/// Game time of the last unpaused Render; the next pass fades by the time since then.
	/// </summary>
	public static float lastMove;

	public static void AddEffect(GameObject g) {
		effects.AddLast (g);
	}

	public static void AddDetonation(Vector3 v) {
		GameObject ball = (GameObject)UnityEngine.Object.Instantiate (Resources.Load ("Ball"));
		ball.name = "Detonation";
		ball.transform.parent = Main.effects.transform;
		ball.transform.localPosition = v;
		ball.transform.localScale = new Vector3(Upgrades.detonation, Upgrades.detonation, Upgrades.detonation);
		ball.transform.GetComponent<MeshRenderer> ().material.color = Color.white;
		AddEffect (ball);
	}

	public static void AddRing(Vector3 v, bool create = true) {
		GameObject ring = (GameObject)UnityEngine.Object.Instantiate (Resources.Load ("Ring"));
		ring.name = (!create) ? "Destroy" : "Create";
		ring.transform.parent = Main.effects.transform;
		ring.transform.localPosition = v;
		ring.transform.localScale = Vector3.one * 2f;
		ring.transform.GetComponent<MeshRenderer> ().material.color = Color.white;
		AddEffect (ring);
	}

	public static void Render() {
		if(Time.timeScale > 0f) {
			float elapsed = Main.gameTime - lastMove;
			lastMove = Main.gameTime;
			LinkedListNode<GameObject> cur = effects.First;
			while(cur != null) {
				LinkedListNode<GameObject> check = cur;
				cur = cur.Next;
				GameObject obj = check.Value;
				switch(obj.name) {
					// Starting from white (alpha 1), detonations and rings last about a third of a
					// time unit.
					case "Detonation":
						Fade (check, elapsed * 3f);
						break;
					// Zodiac objects lose 1/16 alpha per unit, 48 times slower than the rest.
					case "Zodiac":
						Fade (check, elapsed / 16f);
						break;
					case "Create":
						Fade (check, elapsed * 3f);
						break;
					case "Destroy":
						Fade (check, elapsed * 3f);
						break;
				}
			}
		}
	}

	private static void Fade(LinkedListNode<GameObject> checkNode, float fadeAmount) {
		GameObject obj = checkNode.Value;
		float alpha = obj.transform.GetComponent<MeshRenderer>().material.color.a - fadeAmount;
		if(alpha > 0f) {
			obj.transform.GetComponent<MeshRenderer>().material.color = new Color (UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, alpha);
			// Pushed to 100 past StarPath.depth on each fade step.
			obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, StarPath.depth + 100);
			if(obj.name == "Create") {
				// Create rings grow and Destroy rings shrink as alpha falls: at alpha 0.25 a
				// Create ring has scale 1.5 and a Destroy ring 0.5.
				obj.transform.localScale = Vector3.one * 2f * (1f - alpha);
			} else if(obj.name == "Destroy") {
				obj.transform.localScale = Vector3.one * 2f * alpha;
			}
		} else {
			// Render took the next node first, so unlinking here keeps its walk intact.
			obj.transform.parent = null;
			UnityEngine.Object.Destroy (obj);
			effects.Remove (checkNode);
		}
	}
}
