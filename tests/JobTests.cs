/*
 * Each test builds a new Game, which resets every static and runs the program in its own temporary
 * folder. The test then drives the game with text commands through Do and Wait and reads the
 * static state of Main, Enemies, Turrets and the other game classes directly. Tests run one at a
 * time because the assembly turns parallelization off, and they need that because all of this
 * state is static. Disposing the Game fails the test if anything reached the error stream, so an
 * exception logged during any frame fails a test even when its asserts pass. Calling game.Start
 * restarts the program in the same folder, so save.txt survives between starts.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One short test for each job the game offers, played as the start plays it.
/// </summary>
public class JobTests {
	[Fact]
	public void StartShowsTheTitleScreenWithTheZodiacAndSteam() {
		using(Game game = new Game()) {
			// The title screen shows only the New Game panel and no coin counter, and the zodiac
			// buttons already carry their texts.
			string shown = game.Do("show");
			Assert.Contains("game panel: New Game\n", shown);
			Assert.DoesNotContain("Coins", shown);
			Assert.Equal("Zodiac11", ZodiacPanel.zodiacButtons[11].name);
			Assert.Equal("If fishes were wishes...\nCatch comets for full upgrades", ZodiacPanel.zodiacButtons[11].transform.FindChild("Text").GetComponent<Text>().text);
			Assert.True(Achievements.isLoaded);
		}
	}

	[Fact]
	public void NewGameBuildsThePathAndNewGamePlusStartsAtTheBestGoal() {
		using(Game game = new Game()) {
			game.NewGame();
			// Wait turns seconds into a frame count: seconds divided by Program.frameTime, rounded
			// to the nearest whole frame.
			game.Wait(1f);
			Assert.True(Main.isAlive);
			Assert.Contains("Coins: = Coins : 0 / 10", game.Do("show"));
			Assert.Equal(100, Main.path.transform.childCount);
			Assert.NotEmpty(Enemies.enemies);
			Main.path.Build(602);
			game.Do("key Escape");
			// After Escape and about three seconds, the panel offers NewGame+ with the budget of
			// 22 that Continue then uses, next to a goal of 12.
			game.Wait(3.1f);
			Assert.Contains("game panel: New Game, NewGame+ : 22 budget", game.Do("show"));
			game.Do("button ContinueButton");
			Assert.Equal(12, Main.moneyGoal);
			Assert.Equal(22, Main.moneyMax);
		}
	}

	[Fact]
	public void AClickPlacesATowerForACoinAndAClickOnItRemovesIt() {
		using(Game game = new Game()) {
			game.NewGame();
			Main.money = 1;
			game.Do("move 200 200", "click");
			// Placing a tower costs exactly one coin, so the one coin set above drops to 0.
			Assert.Contains("tower White at 200 200", game.Do("show"));
			Assert.Equal(0, Main.money);
			game.Do("click");
			Assert.Empty(Turrets.turrets);
			// With no coins left, a click at a new spot places nothing. The stub's
			// AudioSource.isPlaying never turns back to false, so this only proves arrowHitShield
			// was played at some point.
			game.Do("move 500 200", "click");
			Assert.Empty(Turrets.turrets);
			Assert.True(Main.arrowHitShield.isPlaying);
		}
	}

	[Fact]
	public void RightClickAndNumberKeysPickOnlyUnlockedColours() {
		using(Game game = new Game()) {
			game.NewGame();
			// Before anything is unlocked, right click stays on White. After Unlock it moves to
			// Red, and key 3 names a colour that is still locked, so Red stays.
			game.Do("right");
			Assert.Equal(Hue.White, Main.pointer.currentHue);
			Main.money = 3;
			game.Do("button Unlock", "right");
			Assert.Equal(Hue.Red, Main.pointer.currentHue);
			game.Do("key 3");
			Assert.Equal(Hue.Red, Main.pointer.currentHue);
			game.Do("key 1");
			Assert.Equal(Hue.White, Main.pointer.currentHue);
		}
	}

	[Fact]
	public void ThePointerShootsAnEnemyItFollowsAndTheKillPaysACoin() {
		using(Game game = new Game()) {
			game.NewGame();
			// At most 400 rounds: each round aims at the first enemy's current screen point, or
			// waits a frame when none exists. The loop stops as soon as the first kill pays.
			for(int frame = 0; frame < 400 && Main.money == 0; frame++) {
				if(Enemies.enemies.Count > 0) {
					game.PointAt(Enemies.enemies.First.Value.transform.position);
				} else {
					game.Do("wait 1");
				}
			}
			Assert.Equal(1, Main.money);
		}
	}

	[Fact]
	public void AnEnemyThatReachesThePlayerEndsTheGame() {
		using(Game game = new Game()) {
			game.NewGame();
			Enemy enemy = game.Spawn(Hue.White, 2f);
			enemy.z = StarPath.depth + 2f;
			// The pointer goes far outside the 780 by 600 screen, and the siren is checked at
			// once, before any wait.
			game.Do("move -1000 -1000");
			Assert.True(Main.siren.volume > 0f);
			game.Wait(5f);
			Assert.False(Main.isAlive);
			Assert.Contains("alert: GAME OVER", game.Do("show"));
			Assert.True(Main.gamePanel.activeSelf);
		}
	}

	[Fact]
	public void TheWheelGoesDeeperToTheNextGoalAndItsBudget() {
		using(Game game = new Game()) {
			game.NewGame();
			GameObject box = StarPath.boxes[0];
			for(int step = 0; step < 11; step++) {
				// Eleven steps of 0.5 move both the camera and StarPath.depth to 55, so each step
				// is worth 5.
				game.Do("wheel 0.5");
			}
			Assert.Equal(55f, Camera.main.transform.position.z);
			Assert.Equal(55, StarPath.depth);
			// Assert.Null would check the reference itself, while == uses the stub's operator,
			// under which a destroyed object equals null.
			Assert.True(box == null);
			Assert.Equal(1, Main.moneyGoal);
			Assert.Contains("Max: Budget :11", game.Do("show"));
			Assert.Equal(new string[] {"2", "3"}, Main.path.gameObject.GetComponentsInChildren<Text>().Select(t => t.text).Distinct().ToArray());
			// The save file appears only after the wait, not at the moment of the wheel steps.
			game.Wait(2.1f);
			Assert.True(File.Exists("save.txt"));
		}
	}

	[Fact]
	public void NebulasDeeperDownBlockTheLineOfSight() {
		using(Game game = new Game()) {
			game.NewGame();
			game.Wait(1f);
			Main.path.Build(2000);
			GameObject nebula = StarPath.nebulas.First(n => Mathf.Abs(n.transform.localPosition.z - 2100f) < 70f);
			Vector2 centre = nebula.transform.localPosition;
			Assert.False(StarPath.HasLOS(centre + new Vector2(-5f, 0f), centre + new Vector2(5f, 0f)));
			Assert.True(StarPath.HasLOS(centre + new Vector2(-5f, 20f), centre + new Vector2(5f, 20f)));
			Main.path.Build(20000);
			int count = StarPath.nebulas.Count;
			Assert.Contains(StarPath.nebulas.GroupBy(n => (int)n.transform.localPosition.z / 100), band => band.Count() > 1);
			// Building one step further than before adds no nebulas, so a second build over the
			// same range does not duplicate them.
			Main.path.Build(20001);
			Assert.Equal(count, StarPath.nebulas.Count);
		}
	}

	[Fact]
	public void TheUpgradePanelBuysColoursAndUpgradesAndClearsTowers() {
		using(Game game = new Game()) {
			game.NewGame();
			Main.money = 10;
			game.Do("button Upgrade1");
			Assert.Equal(1.5f, Upgrades.destruction);
			Assert.Contains("Upgrade1Text: Destruction / cost: 4/4", game.Do("show"));
			// Unlock, then key 2 to pick the new colour, then the second upgrade: of the 10 coins,
			// 3 remain after all three purchases.
			game.Do("button Unlock", "key 2", "button Upgrade2");
			Assert.Equal(3f, Upgrades.repulsion);
			Assert.Equal(3, Main.money);
			game.Do("move 200 200", "click", "move 300 200", "click");
			Assert.Equal(2, Turrets.turrets.Count);
			game.Do("button Clear");
			Assert.Empty(Turrets.turrets);
		}
	}

	[Fact]
	public void ADyingBossDropsCometsThatThePointerCatchesForTheZodiac() {
		using(Game game = new Game()) {
			game.NewGame();
			Enemy boss = game.Spawn(Hue.White, 1f, 0f, true);
			// A boss with 1 health is killed outright by 100 damage, which drops at least one
			// comet.
			boss.Damage(Hue.White, 100f);
			Assert.NotEmpty(Comets.comets);
			Comet comet = Comets.comets.First.Value;
			game.Wait(1.1f);
			// Space pauses, as the pause test shows, so the pointer is moved onto the comet while
			// the game stands still. The second Space resumes play.
			game.Do("key Space");
			game.PointAt(comet.transform.position);
			game.Do("key Space");
			game.Wait(1.1f);
			Assert.DoesNotContain(comet, Comets.comets);
			// The caught comet leaves the comet list and sticks to exactly one zodiac button.
			Assert.Equal(1, ZodiacPanel.zodiacButtons.Sum(b => b.stuckCometCount));
		}
	}

	[Fact]
	public void EachZodiacButtonLaysOutItsSignForFifteenSeconds() {
		using(Game game = new Game()) {
			game.NewGame();
			for(int sign = 0; sign < 12; sign++) {
				// Charge gives the button a comet caught one second ago and then runs one frame,
				// so the button is ready to press.
				game.Charge(sign);
				game.Do("button Zodiac" + sign);
				Assert.True(Turrets.turrets.Count(t => t.zodiacNumber == sign) >= 4);
				Assert.True(ZodiacPanel.zodiacTimes[sign] > Main.gameTime + 14f);
				Assert.Equal(0, ZodiacPanel.zodiacButtons[sign].stuckCometCount);
				// Just past the fifteen seconds, every tower the sign laid out is gone, which
				// leaves the board empty for the next sign.
				game.Wait(15.1f);
				Assert.Empty(Turrets.turrets);
			}
		}
	}

	[Fact]
	public void SpaceAndTheOverlayPauseAndEscapeResumesEndsAndQuits() {
		using(Game game = new Game()) {
			game.NewGame();
			game.Do("key Space");
			float paused = Main.gameTime;
			Assert.Contains("alert: Paused / spacebar to continue", game.Do("show"));
			Assert.Equal(paused, Main.gameTime);
			// Escape after Space resumes play, while the overlay command pauses it again through
			// timeScale.
			game.Do("key Escape");
			Assert.Equal(1f, Time.timeScale);
			game.Do("overlay");
			Assert.Equal(0f, Time.timeScale);
			// Space then Escape, while paused by the overlay, ends the run rather than resuming
			// it.
			game.Do("key Space", "key Escape");
			Assert.False(Main.isAlive);
			// After about three seconds on the end screen, Escape's output contains quit.
			game.Wait(3.1f);
			Assert.Contains("quit", game.Do("key Escape"));
		}
	}

	[Fact]
	public void TutorialsShowOnceStepAndEndAndHintsBringThemBack() {
		using(Game game = new Game()) {
			// This starts without the set Toggle 0 that game.NewGame sends, so tutorials stay on.
			// Five frames in, the first one has paused the game.
			game.Do("button NewGame", "wait 5");
			Assert.Contains("tutorial: An enemy is coming", game.Do("show"));
			Assert.Equal(0f, Time.timeScale);
			game.Do("key Space");
			Assert.False(Main.tutorial.gameObject.activeSelf);
			Main.money = 1;
			game.Do("move 100 100", "click");
			Assert.Contains("tutorial: A tower!", game.Do("show"));
			game.Do("key Escape");
			Assert.Equal(1f, Time.timeScale);
			game.Wait(2.1f);
			// The restart reuses the folder and its save.txt, which is how the game knows the
			// tutorials were already seen.
			game.Start();
			game.Do("button NewGame", "wait 5");
			Assert.False(Main.tutorial.gameObject.activeSelf);
			// Hints shows the seen tutorials again, and here a click moves from one tutorial to
			// the next.
			game.Do("button Hints");
			Assert.Contains("tutorial: An enemy is coming", game.Do("show"));
			Assert.Contains("tutorial: A tower!", game.Do("click", "show"));
			game.Do("click");
			Assert.False(Main.tutorial.gameObject.activeSelf);
		}
	}

	[Fact]
	public void SettingsAreSavedAndComeBackAndATamperedFileGivesTheDefaults() {
		using(Game game = new Game()) {
			game.Do("set MusicSlider 0.5", "set SoundSlider 0.2", "set Toggle 0");
			// A music slider at 0.5 gives a volume of 0.25, compared to three decimal places.
			Assert.Equal(0.25f, Main.music.volume, 3);
			// The wait lets the save file be written before the restart reads it back.
			game.Wait(2.1f);
			game.Start();
			Assert.Equal(0.5f, Main.musicSlider.value, 3);
			Assert.Equal(0.2f, Main.soundSlider.value, 3);
			Assert.False(Main.tutorialToggle.isOn);
			string saved = File.ReadAllText("save.txt");
			// Flipping the eleventh character between 0 and 1 changes the file, and the next start
			// then falls back to every default.
			File.WriteAllText("save.txt", saved.Substring(0, 10) + (saved[10] == '0' ? '1' : '0') + saved.Substring(11));
			game.Start();
			Assert.Equal(1f, Main.musicSlider.value);
			Assert.True(Main.tutorialToggle.isOn);
		}
	}

	[Fact]
	public void AnAchievementEarnedIsKeptByTheNextStart() {
		using(Game game = new Game()) {
			game.NewGame();
			// Building the path this far earns ACH_MEDAL but not ACH_SPORTSCAR, and the restart
			// shows that the medal was stored.
			Main.path.Build(4900);
			Assert.True(Achievements.achieved[(int)Achievement.ACH_MEDAL]);
			game.Start();
			Assert.True(Achievements.achieved[(int)Achievement.ACH_MEDAL]);
			Assert.False(Achievements.achieved[(int)Achievement.ACH_SPORTSCAR]);
		}
	}
}
