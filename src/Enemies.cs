/*
 * Spawns enemies in groups and keeps them in a static list. Once spawnTime passes, AddEnemies
 * emits one enemy of the current group per spawnRate. When the group runs out, it rolls the next
 * group's size, delay, stats, hue and boss state from spawnRandomMax, which ChangeDepth scales
 * with StarPath.depth. Render sorts enemies by z, renders them, then removes dead enemies and
 * their parts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Enemies : MonoBehaviour {
	public static LinkedList<Enemy> enemies = new LinkedList<Enemy>();

	public static float spawnTime = 0f;

	private static float spawnRate = 2f;

	private static float spawnGroup = 0f;

	private static float minSpawnTime = 2f;

	private static float spawnRandomMax = 0f;

	private static Hue spawnHue = Hue.White;

	private static float spawnHealth = 0f;

	private static float spawnArmor = 0f;

	private static float spawnSpeed = 0f;

	private static bool isBoss = false;

	private static int bossLevel = 0;

	private static bool isFirstSpawn = true;

	public static int minEnemyDepth = 100;

	public static void Reset() {
		ChangeDepth ();
		spawnGroup = 0f;
		isFirstSpawn = true;
		Enemy.isFirstKill = true;
	}

	public static void ChangeDepth() {
		// Depth 100 gives minSpawnTime 1.5 and spawnRandomMax about 0.13; from depth 360 the gap
		// floors at 0.2.
		minSpawnTime = Mathf.Max (0.2f, 2f - (StarPath.depth / 200f));
		spawnRandomMax = StarPath.depth / 750f;
	}

	public void AddEnemies() {
		// Spawning pauses while Cancer or Scorpius is active.
		if(Main.gameTime > spawnTime && Mathf.Max (ZodiacPanel.zodiacTimes[Zodiac.Cancer], ZodiacPanel.zodiacTimes[Zodiac.Scorpius]) < Main.gameTime) {
			if(spawnGroup > 0f) {
				AddEnemy ();
				spawnTime = Main.gameTime + spawnRate;
				spawnGroup -= 1f;
			}
			if(spawnGroup < 1f) {
				// Group sizes run 1–18, with smaller ones likelier.
				spawnGroup = UnityEngine.Random.Range (1, UnityEngine.Random.Range (1, 20));
				// r·r·2 is below 2, so the gap is often minSpawnTime itself.
				spawnRate = Mathf.Max (minSpawnTime, UnityEngine.Random.value * UnityEngine.Random.value * 2f);	
				// The first group after Reset starts at once; later ones wait at least
				// minSpawnTime.
				spawnTime = (!isFirstSpawn) ? Main.gameTime + Mathf.Max (
                                minSpawnTime, 
				              UnityEngine.Random.value * 5f) : 
								Main.gameTime;
				isFirstSpawn = false;
				// Health takes up to three times spawnRandomMax; speed and armor draw on what is
				// left of spawnRandomMax after it.
				spawnHealth = UnityEngine.Random.value * spawnRandomMax * 3f;
				spawnSpeed = UnityEngine.Random.value * (spawnRandomMax - spawnHealth);
				spawnArmor = UnityEngine.Random.value * (spawnRandomMax - spawnHealth - spawnSpeed);
				int roll = (int)Mathf.Floor (                     
                                UnityEngine.Random.value * 
                                (spawnRandomMax * 4f));
				// Only a one-enemy group with a roll of 2 or more is a boss, and its roll drops by
				// 2. roll / 9 + 1 is the level and roll % 9 the hue: a boss roll of 11 becomes 9,
				// giving level 2 and hue 0.
				isBoss = (roll > 1 && spawnGroup == 1f);
				roll = (!isBoss) ? roll : (roll - 2);
				bossLevel = (Mathf.Max (0, roll) / 9) + 1;
				spawnHue = (Hue)(roll % 9);

				// Only bosses keep the Special hue.
				spawnHue = ((spawnHue == Hue.Special && !isBoss) ? Hue.White : spawnHue);

				// Stats map to 2 plus an eighth of the rolled value.
				spawnHealth = spawnHealth / 8f + 2f;
				spawnSpeed = spawnSpeed / 8f + 2f;
				// Armor under 0.4 becomes none.
				if(spawnArmor < 0.4f) {
					spawnArmor = 0f;
				}
			}
		}
	}

	private void AddEnemy() {
		if (Main.isAlive) {
			Tutorial.RunTutorial (1);
			GameObject enemy_go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Ball"));
			enemy_go.name = "Enemy";
			enemy_go.transform.parent = transform;
			Enemy enemy = enemy_go.AddComponent<Enemy>();
			enemy.Prep(spawnHue,
				spawnHealth, spawnArmor, spawnSpeed,
				isBoss, bossLevel);
			enemy.Render();
			enemies.AddLast(enemy);
		}
	}

	public void Render() {
		LinkedList<Enemy> sortedList = new LinkedList<Enemy>();
		// A z-sorted copy replaces the list, so enemies render in ascending z.
		IOrderedEnumerable<Enemy> sorted = enemies.OrderBy(e => e.transform.localPosition.z);
		foreach(Enemy enemy in sorted) {
			sortedList.AddLast(enemy);
		}

		enemies = sortedList;
		// Reset before rendering; each enemy on screen lowers it in its Render.
		minEnemyDepth = StarPath.depth + 100;
		foreach(Enemy enemy in enemies) {
			enemy.Render();
		}
		RemoveDeadEnemies();
	}

	private void RemoveDeadEnemies() {
		LinkedListNode<Enemy> cur = enemies.First;
		while(cur != null) {
			LinkedListNode<Enemy> check = cur;
			// Next is read first, so unlinking check does not end the walk.
			cur = cur.Next;
			if(check.Value.isAlive) {
				continue;
			}
			check.Value.healthBar.transform.parent = null;
			UnityEngine.Object.Destroy(check.Value.healthBar);
			check.Value.healthBar = null;
			check.Value.armorBall.transform.parent = null;
			UnityEngine.Object.Destroy(check.Value.armorBall);
			check.Value.armorBall = null;
			check.Value.RemoveBinary();
			check.Value.RemoveAllShots();
			check.Value.RemoveAllRestrictions();
			check.Value.RemoveAllPulses();
			check.Value.transform.parent = null;
			UnityEngine.Object.Destroy(check.Value.gameObject);
			check.Value = null;
			enemies.Remove(check);
		}
	}

	public void RemoveAllShots() {
		foreach (Enemy e in enemies) {
			e.RemoveAllShots ();
		}
	}

	public void RemoveAllRestrictions() {
		foreach (Enemy e in enemies) {
			e.RemoveAllRestrictions ();
		}
	}
}
