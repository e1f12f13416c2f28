/*
 * Moves a comet spawned at an enemy's position along two random elliptical orbits. Render places
 * it through GetPoint, which also marks it dead off-screen and handles the pointer catching it.
 * Comets of the Special hue also fire timed pulses that can kill turrets, and fade those pulses
 * out on each call.
 */
using System.Collections.Generic;
using UnityEngine;

public class Comet : MonoBehaviour {
	private Hue hue;

	private int bossLevel;

	public Vector2 startPos;

	private float startTime;

	private Vector4 r1;

	private Vector4 r2;

	private const float tame = 1f;

	public float catchTime;

	public bool isStuck;

	private List<int> pulseDir = new List<int>();

	private LinkedList<GameObject> pulses = new LinkedList<GameObject>();

	public Vector3 zodiacPos = Vector3.zero;

	public bool isAlive = true;

	public static Comet AddComet(Enemy enemy) {
		GameObject comet_go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Comet"));
		comet_go.transform.parent = Main.effects.transform;
		comet_go.transform.localPosition = enemy.transform.localPosition;
		comet_go.transform.localScale = new Vector3(0.04f, 0.04f, 0.1f);
		Comet comet = comet_go.AddComponent<Comet>();
		comet.bossLevel = enemy.bossLevel;
		comet.hue = enemy.currentHue;
		comet.startPos = comet_go.transform.localPosition;
		comet.startTime = Main.gameTime;
		comet.r1 = GetRandomFactor();
		comet.r2 = GetRandomFactor();
		ParticleSystem.MainModule pm = comet_go.transform.GetComponent<ParticleSystem> ().main;
		pm.startColor = new ParticleSystem.MinMaxGradient(Hues.GetSolid (comet.hue), Color.white);
		
		if(enemy.pulseDir != null) {
			foreach(int pulse_dir in enemy.pulseDir) {
				comet.pulseDir.Add(pulse_dir);
			}
		}
		return comet;
	}

	private static Vector4 GetRandomFactor() {
		return new Vector4(StarPath.xRatio * (UnityEngine.Random.value * StarPath.wild + StarPath.magMin), Doughnut(), UnityEngine.Random.value * StarPath.wild + StarPath.magMin, Doughnut());
	}

	/// <summary>
	/// Magnitude is in [0.5, 1) times wild: Random.value 0.7 gives 0.2, then 0.7; 0.1 gives -0.4,
	/// then -0.9.
	/// </summary>
	private static float Doughnut() {
		float result = UnityEngine.Random.value - 0.5f;
		result = ((result >= 0f) ? (result + 0.5f) : (result - 0.5f));
		return result * StarPath.wild;
	}

	public void Render() {
		transform.localPosition = GetPoint(Main.gameTime - startTime);
		DrawPulses(Main.gameTime - Main.prevTime);
	}

	private void DrawPulses(float timeChange) {
		if(hue == Hue.Special) {
			// Fires on whole seconds that are multiples of 4 - bossLevel and newer than
			// Main.lastPulse, cycling through pulseDir: bossLevel 2 at second 6 gives index 6 / 2
			// % 2 = 1.
			if(Mathf.FloorToInt (Main.gameTime) > Main.lastPulse && Mathf.FloorToInt (Main.gameTime) % (4 - bossLevel) == 0) {
				int index = Mathf.FloorToInt (Main.gameTime) / (4 - bossLevel) % bossLevel;
				
				// While Aries is active, pulses are drawn but kill no turrets.
				if(ZodiacPanel.zodiacTimes[Zodiac.Aries] < Main.gameTime) {
					foreach (Turret turret in Turrets.turrets) {
						Vector2 position = transform.localPosition;
						// Bearing in degrees; a turret dies if its bearing, or that plus 180, lies
						// in the 20° wedge above the pulse direction, so pulses cut both ways:
						// direction 30 hits bearings 40 and -140.
						float bearing = Mathf.Atan2 (turret.v2pos.y - position.y, turret.v2pos.x - position.x) * 180f / Mathf.PI;
						if(bearing > pulseDir[index] && bearing - 20f < pulseDir[index]) {
							turret.isAlive = false;
						}
						bearing += 180f;
						if(bearing > pulseDir[index] && bearing - 20f < pulseDir[index]) {
							turret.isAlive = false;
						}
					}
				}

				GameObject pulse = (GameObject)UnityEngine.Object.Instantiate (Resources.Load ("Pulse"));
				pulse.transform.parent = transform;
				pulse.transform.localPosition = Vector3.zero;
				pulse.transform.Rotate (new Vector3 (0f, 0f, pulseDir [index]));
				MeshRenderer[] pulse_pieces = pulse.GetComponentsInChildren<MeshRenderer> ();
				for(int i = 0; i < pulse_pieces.Length; i++) {
					pulse_pieces[i].material.color = new Color (UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
				}
				pulses.AddLast (pulse);
			}

			if(pulses != null) {
				LinkedListNode<GameObject> cur = pulses.First;
				while(cur != null) {
					LinkedListNode<GameObject> check = cur;
					// Next is read before check can be unlinked.
					cur = cur.Next;
					// remove stays true while every piece still has alpha left; the first piece
					// that would reach zero makes it false and skips the rest, and the pulse is
					// then destroyed.
					bool remove = true;
					MeshRenderer[] renderers = check.Value.GetComponentsInChildren<MeshRenderer> ();
					for(int i = 0; i < renderers.Length; i++) {
						float new_opacity = renderers[i].material.color.a - timeChange;
						remove = remove && new_opacity > 0f;
						if (!remove) {
							continue;
						}
						renderers[i].material.color = new Color (UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, new_opacity);
					}
					if (remove) {
						continue;
					}
					pulses.Remove (check);
					check.Value.transform.parent = null;
					UnityEngine.Object.Destroy (check.Value);
				}
			}
		}
	}

	public void RemoveAllPulses() {
		if(pulses != null) {
			LinkedListNode<GameObject> cur = pulses.First;
			while(cur != null) {
				LinkedListNode<GameObject> check = cur;
				cur = cur.Next;
				pulses.Remove (check);
				check.Value.transform.parent = null;
				UnityEngine.Object.Destroy (check.Value);
			}
		}
	}

	/// <summary>
	/// z is game time since startTime. startPos / (z + 1) pulls the start toward the origin; the
	/// first orbit has weight (z/5)·(1 - z/5)·2, peaking at 0.5 at z = 2.5 and zero from z = 5; the
	/// second is absent until z = 3 and has weight 1 at z = 6.
	/// </summary>
	public Vector3 GetPoint(float z) {
		Vector2 firstOrbit = ((new Vector2(r1[0] * Mathf.Cos (r1[1] * z / tame), r1[2] * Mathf.Sin (r1[3] * z / tame)) * 
			Mathf.Min (1f, z / 5f)) * Mathf.Max (0f, 1f - z / 5f)) * 2f;
		Vector2 secondOrbit = new Vector2(r2[0] * Mathf.Cos (r2[1] * z / tame), r2[2] * Mathf.Sin (r2[3] * z / tame)) * 
							Mathf.Max (0f, z / 3f - 1f);
		Vector2 current = (startPos / (z + 1f)) + firstOrbit + secondOrbit;
		if(Mathf.Abs (current.x) > 10f || Mathf.Abs (current.y) > 8f) {
			isAlive = false;
		}
		
		if(z > 1f) {
			if(Main.pointer.currentHue == hue || hue == Hue.Special) {
				if(Vector2.Distance (current, Main.pointer.v2pos) < 0.2) {
					Tutorial.RunTutorial (10);
					Main.catchComet.Play ();
					foreach (Enemy enemy in Enemies.enemies) {
						Main.pointer.AddShot (enemy, hue);
					}
					if(ZodiacPanel.zodiacTimes[Zodiac.Pisces] > Main.gameTime) {
						Upgrades.FullUpgrade ();
						isAlive = false;
					} else {
						// Random.Range on ints excludes the max, so index 5 gives an inner value
						// of 0–4 and an outer one below that: higher hues and boss levels reach
						// later zodiac slots, low slots are likelier, and 11 is the cap.
						int index = (int)(hue + bossLevel * 3 + 2);
						int place = Mathf.Min (11, UnityEngine.Random.Range (0, UnityEngine.Random.Range (0, index)));
						RemoveAllPulses ();
						if (hue == Hue.Special) {
								hue = Hue.White;
						}
						// Comets.Render already holds the next node, so leaving its list here does
						// not disturb its walk.
						Comets.comets.Remove (this);
						ZodiacPanel.zodiacButtons[place].comets.AddLast (this);
						catchTime = Main.gameTime;
						startPos = transform.localPosition;
					}
				}
			}
		}
		return new Vector3(current.x, current.y, StarPath.depth + 10);
	}
}
