/*
 * Keeps the comets that Comets.Render moves on each call. A comet that dies, or every comet once
 * Main.isAlive is false, stops emitting particles, loses its pulses and is destroyed a second
 * later. Reset marks all comets dead for the next Render.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Comets {
	public static LinkedList<Comet> comets = new LinkedList<Comet>();

	public static void AddComets(Enemy enemy) {
		// Integer ranges exclude the max: bossLevel 1 gives an inner value of 1–4 and a count of
		// 1–3, favouring fewer.
		int count = UnityEngine.Random.Range (1, UnityEngine.Random.Range (1, 4 + enemy.bossLevel));
		for(int i = 0; i < count; i++) {
			Comet comet = Comet.AddComet (enemy);
			comets.AddLast (comet);
		}
		if(enemy.currentHue == Hue.Black) {
			Achievements.SetAchievement (Achievement.ACH_GRAVITY);
		} else if(enemy.currentHue == Hue.Special) {
			Achievements.SetAchievement (Achievement.ACH_LASERS);
		}
		Tutorial.RunTutorial (9);
	}

	public static void Render() {
		LinkedListNode<Comet> cur = comets.First;
		while(cur != null) {
			LinkedListNode<Comet> check = cur;
			cur = cur.Next;
			check.Value.Render ();
			if(Main.isAlive && check.Value.isAlive) {
				continue;
			}
			check.Value.transform.parent = null;
			ParticleSystem.EmissionModule pem = check.Value.GetComponent<ParticleSystem> ().emission;
			pem.rateOverTime = 0;
			UnityEngine.Object.Destroy (check.Value.gameObject, 1f);
			check.Value.RemoveAllPulses ();
			comets.Remove (check);
		}
	}

	public static void Reset() {
		foreach (Comet c in comets) {
			c.isAlive = false;
		}
	}
}
