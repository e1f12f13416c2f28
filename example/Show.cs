/*
 * Prints a plain-text report of what the player could see, for the "show" command. It reads the
 * paused state from Time.timeScale, then prints the alert, the active status texts, the tutorial
 * and game panels and the twelve zodiac buttons. It ends with the pointer, towers, living enemies
 * and comets, with their positions. Plain strips rich-text tags and line breaks from displayed
 * strings, Pixels projects world positions through Camera.main to rounded screen pixels, and HueOf
 * recovers a comet's hue from its particle colour.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Prints what the screen shows: the texts, the panels, the zodiac buttons and the world in the
/// screen pixels that "move" takes.
/// </summary>
public static class Show {
	static readonly string[] statusTexts = {"Depth", "Max", "TurretText", "Coins", "Upgrade1Text", "Upgrade1Facts", "Upgrade2Text", "Upgrade2Facts", "UnlockText", "UnlockFacts"};
	/// <summary>
	/// Indexed by an enemy's bossLevel, so entry 0 is never printed for a boss.
	/// </summary>
	static readonly string[] bossNames = {"", "Dwarf", "Giant", "Supergiant"};

	public static void Print(TextWriter output) {
		// A time scale of exactly 0, the value Tutorial sets while its panel is open, reads as
		// paused.
		output.WriteLine(Time.timeScale == 0f ? "paused" : "running");
		Text alert = Main.alert.GetComponent<Text>();
		// An alert that is empty or faded to zero alpha is left out.
		if(alert.text != string.Empty && alert.color.a > 0f) {
			output.WriteLine("alert: " + Plain(alert.text));
		}
		foreach(string name in statusTexts) {
			// activeInHierarchy leaves out texts whose own object or any parent is inactive.
			if(Scene.objects[name].activeInHierarchy) {
				output.WriteLine(name + ": " + Plain(Scene.objects[name].GetComponent<Text>().text));
			}
		}
		if(Main.tutorial.gameObject.activeSelf) {
			output.WriteLine("tutorial: " + Plain(Main.tutorial.transform.FindChild("Text").GetComponent<Text>().text));
		}
		if(Main.gamePanel.activeSelf) {
			GameObject continueButton = Scene.objects["ContinueButton"];
			output.WriteLine("game panel: New Game" + (continueButton.activeSelf ? ", " + continueButton.transform.FindChild("Text").GetComponent<Text>().text : string.Empty));
		}
		string hovered = null;
		// Exactly twelve signs go on one line, joined by commas and ended by a newline after sign
		// 11.
		for(int i = 0; i < 12; i++) {
			ZodiacButton button = ZodiacPanel.zodiacButtons[i];
			output.Write("Zodiac" + i + " " + button.stuckCometCount + " fill " + button.GetComponent<Image>().fillAmount.ToString("0.00") + (i < 11 ? ", " : "\n"));
			Text text = button.transform.FindChild("Text").GetComponent<Text>();
			// A sign's text counts as hovered when it is not fully transparent. If several are,
			// the last one checked is printed.
			if(text.color.a > 0f) {
				hovered = Plain(text.text);
			}
		}
		if(hovered != null) {
			output.WriteLine("zodiac: " + hovered);
		}
		output.WriteLine("pointer " + Main.pointer.currentHue + " at " + Pixels(Main.pointer.transform.position));
		foreach(Turret turret in Turrets.turrets) {
			output.WriteLine("tower " + turret.currentHue + " at " + Pixels(turret.transform.position) + (turret.isFake ? " fake" : string.Empty));
		}
		foreach(Enemy enemy in Enemies.enemies) {
			if(enemy.isAlive && enemy.gameObject.activeSelf) {
				// A boss is recognised by a child made from the BossParticles prefab.
				bool isBoss = enemy.transform.FindChild("BossParticles(Clone)") != null;
				float hurt = enemy.healthBar.transform.localScale.x;
				// Health is 1 minus the square of the health bar's x scale: a scale of 0.5 prints
				// 0.75 and a scale of 0 prints 1.00. Depth is printed relative to the path's
				// current depth.
				output.WriteLine("enemy " + enemy.currentHue + (isBoss ? " " + bossNames[enemy.bossLevel] + " " + enemy.bossPower : string.Empty)
					+ " depth " + (enemy.z - StarPath.depth).ToString("0.0") + " health " + (1f - hurt * hurt).ToString("0.00")
					+ (enemy.armorBall.activeSelf ? " armor" : string.Empty) + " at " + Pixels(enemy.transform.position));
			}
		}
		foreach(Comet comet in Comets.comets) {
			output.WriteLine("comet " + HueOf(comet.GetComponent<ParticleSystem>().main.startColor.colorMin) + " at " + Pixels(comet.transform.position));
		}
	}

	static string Plain(string text) {
		// Anything between angle brackets is removed and each newline becomes " / ", so
		// "<b>5</b>\nx" prints as "5 / x".
		return Regex.Replace(text, "<[^>]*>", string.Empty).Replace("\n", " / ");
	}

	static string Pixels(Vector3 world) {
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		// Adding 0.5 before flooring rounds halves upward: 12.5 gives 13 and -0.5 gives 0.
		return Mathf.FloorToInt(p.x + 0.5f) + " " + Mathf.FloorToInt(p.y + 0.5f);
	}

	/// <summary>
	/// A comet shows its hue as its particles' colour; White and Special look alike.
	/// </summary>
	static Hue HueOf(Color color) {
		// Converting to Color32 rounds each channel to 0 to 255, so the match is exact on bytes
		// and alpha is ignored.
		Color32 c = color;
		// Hues 7 down to 1 are tried, so when two hues share a solid colour the higher number
		// wins. Hue 0 is never compared, and a colour that matches nothing is also reported as
		// White.
		for(int i = 7; i > 0; i--) {
			Color32 solid = Hues.GetSolid((Hue)i);
			if(solid.r == c.r && solid.g == c.g && solid.b == c.b) {
				return (Hue)i;
			}
		}
		return Hue.White;
	}
}
