/*
 * Unit tests that drive a headless `Game` through its static state (`Main`, `Enemies`, `Turrets`,
 * `Upgrades`, `ZodiacPanel`) and check the rules for damage, hue effects, boss spawning, money
 * goals, upgrade prices, tutorials, star tables and zodiac powers. Each test opens its own `Game`
 * in a using block and calls `NewGame` before anything else, then acts through direct calls,
 * `game.Do` command strings, `Wait` and `Charge`. Private fields are read back through `Game.Get`.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests {
	/// <summary>
	/// A shot of the hue from the pointer, which sits on the enemy, so it lands at once.
	/// </summary>
	static void Hit(Enemy enemy, Hue hue) {
		// Moving the pointer onto the enemy first gives the shot no distance to travel. The
		// pointer hue is set to White for a Special shot, while `AddShot` still receives the
		// Special hue.
		Main.pointer.transform.localPosition = enemy.transform.localPosition;
		Main.pointer.SetHue(hue == Hue.Special ? Hue.White : hue);
		Main.pointer.AddShot(enemy, hue);
	}

	/// <summary>
	/// Sets a depth measured from the current `StarPath.depth` and calls `Render` so the transform
	/// follows the new `z`.
	/// </summary>
	static void Place(Enemy enemy, float depth) {
		enemy.z = StarPath.depth + depth;
		enemy.Render();
	}

	/// <summary>
	/// A boss is recognised only by a child object named "BossParticles(Clone)".
	/// </summary>
	static bool IsBoss(Enemy enemy) { return enemy.transform.FindChild("BossParticles(Clone)") != null; }

	[Fact]
	public void DamageHealsAMatchingColourArmorCapsHitsAndAKillPaysWithinTheBudget() {
		using(Game game = new Game()) {
			game.NewGame();
			Enemy red = game.Spawn(Hue.Red, 2f);
			// Health 2 minus 1.5 White leaves 0.5, and the matching Red hit of 1 brings it to 1.5.
			// The Red hit of 5 that follows stops at the spawn health of 2.
			red.Damage(Hue.White, 1.5f);
			red.Damage(Hue.Red, 1f);
			Assert.Equal(1.5f, Game.Get(red, "health"));
			red.Damage(Hue.Red, 5f);
			Assert.Equal(2f, Game.Get(red, "health"));
			Enemy armored = game.Spawn(Hue.White, 2f, 1f);
			armored.Damage(Hue.White, 1f);
			// With armor 1, a White hit of 1 takes only 0.1 health and 0.2 armor. The 0.4 hit
			// after it leaves armor at 0.8.
			Assert.Equal(1.9f, Game.Get(armored, "health"), 4);
			Assert.Equal(0.8f, Game.Get(armored, "armor"), 4);
			armored.Damage(Hue.White, 0.4f);
			Assert.Equal(0.8f, Game.Get(armored, "armor"), 4);
			armored.Damage(Hue.Green, 1f, true);
			Assert.Equal(0.8f, Game.Get(armored, "health"), 4);
			// The two turrets are placed before the kills, and killing red raises money from 7 to
			// 8. The kill of the armored enemy with the extra flag adds nothing.
			Main.turrets.AddTurret(new Vector2(-5f, -4f), Hue.White, null, true);
			Main.turrets.AddTurret(new Vector2(5f, -4f), Hue.White, null, true);
			Main.money = 7;
			red.Damage(Hue.White, 10f);
			Assert.Equal(8, Main.money);
			armored.Damage(Hue.White, 10f, true);
			Assert.Equal(8, Main.money);
		}
	}

	[Fact]
	public void RedRepelsBlackAnnihilatesGreenPoisonsAndBlueSlows() {
		using(Game game = new Game()) {
			game.NewGame();
			ZodiacPanel.zodiacTimes[Zodiac.Cancer] = 1000f;
			// Sends the pointer far off so the pointer does not act on the enemy during the later
			// waits.
			game.Do("move -1000 -1000");
			Enemy enemy = game.Spawn(Hue.White, 10f);
			Place(enemy, 50f);
			Hit(enemy, Hue.Red);
			// The Red hit pushes the enemy 2 deeper, from 50 to 52.
			Assert.Equal(StarPath.depth + 52f, enemy.z);
			Hit(enemy, Hue.Black);
			Assert.Equal(7.1f, Game.Get(enemy, "health"), 4);
			Hit(enemy, Hue.Green);
			game.Wait(2f);
			// Health is 7.1 after Black, and two seconds of Green poison bring it to about 5.1,
			// checked to one decimal place.
			Assert.Equal(5.1f, Game.Get(enemy, "health"), 1);
			game.PointAt(enemy.transform.position);
			Hit(enemy, Hue.Blue);
			Assert.Equal(Hue.Blue, enemy.restrictions.Single().hue);
			float z = enemy.z;
			float time = Main.gameTime;
			game.Wait(0.5f);
			// Speed is the depth lost per unit of game time over half a second. With the Blue
			// restriction it must be 2 scaled by (1 - `Upgrades.restriction`).
			Assert.Equal(2f * (1f - Upgrades.restriction), (z - enemy.z) / (Main.gameTime - time), 3);
		}
	}

	[Fact]
	public void YellowHitsSeveralOrangeDetonatesAndPurpleBounces() {
		using(Game game = new Game()) {
			game.NewGame();
			ZodiacPanel.zodiacTimes[Zodiac.Cancer] = 1000f;
			game.Do("move -1000 -1000");
			Enemy[] enemies = new Enemy[3];
			for(int i = 0; i < 3; i++) {
				enemies[i] = game.Spawn(Hue.White, 5f);
				// The enemies sit 0.2 apart at depths 50, 50.2 and 50.4.
				Place(enemies[i], 50f + i * 0.2f);
			}
			// The Yellow turret is set 0.6 to the side of the middle enemy. After one second
			// exactly two of the three must be at health 4, one point below their spawn health of
			// 5.
			Main.turrets.AddTurret(enemies[1].v2pos + new Vector2(0.6f, 0f), Hue.Yellow, null, true);
			game.Wait(1f);
			Assert.Equal(2, enemies.Count(e => Game.Get(e, "health") == 4f));
			Turrets.RemoveAllTurrets();
			// Health is recorded after the turrets are removed, so only the Orange and Purple hits
			// change it from here.
			float[] health = enemies.Select(e => Game.Get(e, "health")).ToArray();
			Hit(enemies[0], Hue.Orange);
			Assert.True(Game.Get(enemies[1], "health") < health[1]);
			Assert.NotNull(Main.effects.transform.FindChild("Detonation"));
			Hit(enemies[1], Hue.Purple);
			game.Wait(0.1f);
			// The Purple shot lands on the middle enemy, yet the first enemy loses 2 within 0.1
			// seconds.
			Assert.Equal(health[0] - 2f, Game.Get(enemies[0], "health"), 4);
		}
	}

	[Fact]
	public void ASpecialShotDoesEveryColoursEffect() {
		using(Game game = new Game()) {
			game.NewGame();
			Enemy enemy = game.Spawn(Hue.Red, 10f);
			Place(enemy, 50f);
			Hit(enemy, Hue.Special);
			// One Special hit on a Red enemy of health 10 must take 2 health, push it 2 deeper,
			// add a Special restriction and create a `Detonation` effect.
			Assert.Equal(8f, Game.Get(enemy, "health"), 4);
			Assert.Equal(StarPath.depth + 52f, enemy.z);
			Assert.Equal(Hue.Special, enemy.restrictions.Single().hue);
			Assert.NotNull(Main.effects.transform.FindChild("Detonation"));
		}
	}

	[Fact]
	public void BossesComeOnlyDeeperAndOnlyBossesAreSpecial() {
		using(Game game = new Game()) {
			game.NewGame();
			// 200 steps of 3 seconds each add enemies over 600 seconds of game time at the
			// starting path length. None of those enemies may be a boss, and all must be White.
			for(int i = 0; i < 200; i++) {
				Main.gameTime += 3f;
				Main.enemies.AddEnemies();
			}
			Assert.All(Enemies.enemies, e => Assert.False(IsBoss(e)));
			Assert.All(Enemies.enemies, e => Assert.Equal(Hue.White, e.currentHue));
			// After the path is built to 3000 and the depths are updated, 1000 more steps must
			// bring bosses and all eight non-boss hues. Special may appear only on bosses.
			Main.path.Build(3000);
			Enemies.ChangeDepth();
			for(int i = 0; i < 1000; i++) {
				Main.gameTime += 3f;
				Main.enemies.AddEnemies();
			}
			Assert.Contains(Enemies.enemies, IsBoss);
			Assert.Equal(8, Enemies.enemies.Where(e => !IsBoss(e)).Select(e => e.currentHue).Distinct().Count());
			Assert.All(Enemies.enemies.Where(e => e.currentHue == Hue.Special), e => Assert.True(IsBoss(e)));
		}
	}

	[Fact]
	public void BossesAreNamedByLevelAndHueAndGravityPullsTowers() {
		using(Game game = new Game()) {
			game.NewGame();
			Text alert = Main.alert.GetComponent<Text>();
			// Spawning a Black boss at level 2 must set the alert text and give it Gravity.
			Enemy hole = game.Spawn(Hue.Black, 5f, 0f, true, 2);
			Assert.Equal("Black Hole", alert.text);
			Assert.Equal(BossPower.Gravity, hole.bossPower);
			Place(hole, 50f);
			Vector2 start = hole.v2pos + new Vector2(1f, 0f);
			Main.turrets.AddTurret(start, Hue.White, null, true);
			game.Wait(0.5f);
			// A turret one unit from the hole must move more than 0.05 from its start within half
			// a second.
			Assert.True(Vector2.Distance(start, Turrets.turrets.First.Value.v2pos) > 0.05f);
			Assert.Equal(BossPower.Pulse, game.Spawn(Hue.Special, 5f, 0f, true, 3).bossPower);
			Assert.Equal("Quasar", alert.text);
		}
	}

	[Fact]
	public void AGoalOnlyRisesAndRaisesTheBudgetByEachGoalGained() {
		using(Game game = new Game()) {
			game.NewGame();
			// `Build(152)` must set the goal to 3 and the money limit to 13. The shorter
			// `Build(52)` after it must lower neither.
			Main.path.Build(152);
			Assert.Equal(3, Main.moneyGoal);
			Assert.Equal(13, Main.moneyMax);
			Assert.Equal(3, Main.moneyGoalMax);
			Main.path.Build(52);
			Assert.Equal(3, Main.moneyGoal);
			Assert.Equal(13, Main.moneyMax);
		}
	}

	[Fact]
	public void UpgradesCostMoreEachStepAndARefusalKeepsCoinsAndStats() {
		using(Game game = new Game()) {
			game.NewGame();
			Main.money = 3;
			// The first `Upgrade1` costs 2, taking money from 3 to 1, and the next one is priced
			// at 4.
			game.Do("button Upgrade1");
			Assert.Equal(1, Main.money);
			Assert.Equal(4, Upgrades.Upgrade1Cost);
			game.Do("button Upgrade1");
			Assert.Equal(1, Main.money);
			Assert.Equal(1.5f, Upgrades.destruction);
			// The refused purchase keeps the coins and `destruction` at 1.5, and plays
			// `arrowHitShield`.
			Assert.True(Main.arrowHitShield.isPlaying);
			Main.money = 10;
			// Even with 10 coins, the next upgrade at 4 must be refused while `moneyMax` is 3.
			Main.moneyMax = 3;
			game.Do("button Upgrade1");
			Assert.Equal(10, Main.money);
			Upgrades.FullUpgrade();
			Assert.Equal(2f, Upgrades.destruction);
			Assert.Equal(0.2f, Upgrades.refraction, 4);
			Assert.Equal(10, Main.money);
			Assert.Equal("Conservation;coins held per tower 1 > 0.8;Corruption;poison 1 > 1.5", Upgrades.GetStrings(Hue.Green));
			Main.money = Main.moneyMax = 100;
			for(int i = 0; i < 9; i++) {
				Upgrades.AddColor();
			}
			Assert.Equal(8, Upgrades.ColorsUnlocked);
			// Nine `AddColor` calls reach eight colours, but only seven are charged (3, 5, 7 up to
			// 15, for 63 in all), leaving 37.
			Assert.Equal(100 - (3 + 5 + 7 + 9 + 11 + 13 + 15), Main.money);
		}
	}

	[Fact]
	public void TutorialsWaitTheirTurnRunOnceAndStayOffWithTheToggle() {
		using(Game game = new Game()) {
			game.NewGame();
			game.Wait(1f);
			Assert.NotEmpty(Enemies.enemies);
			// After one second enemies are present, yet no tutorial is showing.
			Assert.False(Main.tutorial.gameObject.activeSelf);
			game.Do("set Toggle 1");
			Enemy[] enemies = {game.Spawn(Hue.White, 1f), game.Spawn(Hue.White, 1f), game.Spawn(Hue.White, 1f)};
			enemies[0].Damage(Hue.White, 1f);
			enemies[1].Damage(Hue.White, 1f);
			// Each Space press moves the tutorial from the first-kill text to the coins text, then
			// to the right-click text. After the last press, a third kill must not bring the panel
			// back.
			Assert.Contains("tutorial: Your first kill!", game.Do("show"));
			Assert.Contains("tutorial: Coins buy upgrades", game.Do("key Space", "show"));
			Assert.Contains("tutorial: Right click", game.Do("key Space", "show"));
			game.Do("key Space");
			enemies[2].Damage(Hue.White, 1f);
			Assert.False(Main.tutorial.gameObject.activeSelf);
		}
	}

	[Fact]
	public void StarTablesLeaveOutCommentLinesNameStarsAndJoinThemByLineCodes() {
		using(Game game = new Game()) {
			game.NewGame();
			Zodiacs.zodiac[Zodiac.Taurus].AddTurrets();
			Assert.Equal(9, Turrets.turrets.Count);
			// Taurus must give nine turrets in table order, the first Orange and the second Blue.
			Assert.Equal(Hue.Orange, Turrets.turrets.First.Value.currentHue);
			Assert.Equal(Hue.Blue, Turrets.turrets.First.Next.Value.currentHue);
			Turrets.RemoveAllTurrets();
			Zodiacs.zodiac[Zodiac.Pisces].AddTurrets();
			Assert.Equal(16, Turrets.turrets.Count);
			Assert.Equal("Turretη", Turrets.turrets.First.Value.name);
			// All Pisces stars must fall within 6.5 horizontally and 5 vertically of the centre.
			Assert.All(Turrets.turrets, t => Assert.True(Mathf.Abs(t.v2pos.x) < 6.5f && Mathf.Abs(t.v2pos.y) < 5f));
			Zodiacs.zodiac[Zodiac.Gemini].AddEffect();
			Assert.Equal(16, Main.effects.GetComponentsInChildren<MeshRenderer>().Count(r => r.name == "Zodiac"));
			Vector2[] positions = Turrets.turrets.Select(t => t.v2pos).ToArray();
			CultureInfo culture = CultureInfo.CurrentCulture;
			// German culture uses a comma as the decimal mark. Restarting under it must still give
			// the same Pisces positions, so the star tables are read independently of culture. The
			// culture is restored in `finally` so later tests are not affected.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try {
				game.Start();
			} finally {
				Thread.CurrentThread.CurrentCulture = culture;
			}
			game.NewGame();
			Zodiacs.zodiac[Zodiac.Pisces].AddTurrets();
			Assert.Equal(positions, Turrets.turrets.Select(t => t.v2pos));
		}
	}

	[Fact]
	public void AZodiacButtonHoldsThreeChargesAtMostAndAClickSpendsOne() {
		using(Game game = new Game()) {
			game.NewGame();
			for(int i = 0; i < 4; i++) {
				// Four charges must leave Leo at three, the most a button holds.
				game.Charge(Zodiac.Leo);
			}
			Assert.Equal(3, ZodiacPanel.zodiacButtons[Zodiac.Leo].stuckCometCount);
			// The button for Leo takes one charge. The uncharged Virgo button must leave Virgo's
			// time at 0.
			game.Do("button Zodiac4");
			Assert.Equal(2, ZodiacPanel.zodiacButtons[Zodiac.Leo].stuckCometCount);
			game.Do("button Zodiac5");
			Assert.Equal(0f, ZodiacPanel.zodiacTimes[Zodiac.Virgo]);
		}
	}

	[Fact]
	public void TwelveSignsLitAndFullyChargedEarnTheirAchievements() {
		using(Game game = new Game()) {
			game.NewGame();
			for(int i = 0; i < 36; i++) {
				game.Charge(i % 12);
				// The dozen achievement must turn on exactly at the twelfth charge, once each sign
				// is lit. Three rounds of all twelve must earn the fully charged one.
				Assert.Equal(i >= 11, Achievements.achieved[(int)Achievement.ACH_DEEP_DOZEN]);
			}
			Assert.True(Achievements.achieved[(int)Achievement.ACH_FULLY_LOADED]);
		}
	}

	[Fact]
	public void ZodiacPowersDoWhatTheirButtonsSay() {
		using(Game game = new Game()) {
			game.NewGame();
			game.Do("move -1000 -1000");
			Enemy enemy = game.Spawn(Hue.Red, 100f);
			foreach(int sign in new int[] {Zodiac.Libra, Zodiac.Leo, Zodiac.Scorpius}) {
				game.Charge(sign);
				// Button names are "Zodiac" followed by the sign's number. These three powers must
				// fill money to `moneyMax`, turn the Red enemy White and hold its depth still for
				// a second.
				game.Do("button Zodiac" + sign);
			}
			Assert.Equal(Main.moneyMax, Main.money);
			Assert.Equal(Hue.White, enemy.currentHue);
			float z = enemy.z;
			game.Wait(1f);
			Assert.Equal(z, enemy.z);
			game.Charge(Zodiac.Taurus);
			game.Do("button Zodiac1", "wait 10");
			// Ten seconds after Taurus, the camera must stand beyond z = 1.
			Assert.True(Camera.main.transform.position.z > 1f);
			game.Charge(Zodiac.Aquarius);
			game.Do("button Zodiac10");
			// Aquarius must add exactly one fake turret. Clicking it must raise `destruction` to
			// 1.5.
			game.PointAt(Turrets.turrets.Single(t => t.isFake).transform.position);
			game.Do("click");
			Assert.Equal(1.5f, Upgrades.destruction);
		}
	}
}
