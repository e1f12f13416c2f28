/*
 * Builds and drives the twelve sign buttons through static state, so Setup must run before the
 * other methods. Setup creates the shared active and inactive color blocks, clones Zodiac0 eleven
 * times down the panel, and gives each button its number, symbol and description. Render passes
 * the per-frame update to every button, and Reset clears timers and comets. Buttons call
 * CheckActivations when they gain a charge, and it grants the two panel-wide achievements.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ZodiacPanel : MonoBehaviour {

	public static void Setup() {
		// Every state of a block gets the same color, so hover and press show no change. Charged
		// buttons are blue and uncharged ones a faint grey.
		Color32 color = new Color32(0, 0, 192, 192);
		activeColors					= new ColorBlock();
		activeColors.normalColor		= color;
		activeColors.highlightedColor	= color;
		activeColors.pressedColor		= color;
		activeColors.disabledColor		= color;
		activeColors.colorMultiplier	= 1;

		color = new Color32(200, 200, 200, 64);
		inactiveColors					= new ColorBlock();
		inactiveColors.normalColor		= color;
		inactiveColors.highlightedColor	= color;
		inactiveColors.pressedColor		= color;
		inactiveColors.disabledColor	= color;
		inactiveColors.colorMultiplier	= 1;

		GameObject zodiacGameObject		= GameObject.Find("Zodiac0");
		zodiacButtons[0]				= zodiacGameObject.GetComponent<ZodiacButton>();
		zodiacButtons[0].buttonNumber	= 0;
		Transform panelTransform		= GameObject.Find("ZodiacPanel").transform;
		for(int i = 1; i < 12; ++ i) {
			GameObject clone							= Instantiate(zodiacGameObject, panelTransform);
			clone.name									= "Zodiac" + i;
			// Each clone sits 44 units below the one before it, so Zodiac3 is 132 below Zodiac0.
			clone.transform.localPosition				= zodiacGameObject.transform.localPosition + new Vector3(0, -i * 44, 0);
			zodiacButtons[i]							= clone.GetComponent<ZodiacButton>();
			zodiacButtons[i].buttonNumber				= i;
		}

		Prep(0, "Aries",		"Sheep in Wolf's Clothing\nTowers become almost invulnerable");
		Prep(1, "Taurus",		"Bull's Rush\nPushes the universe forward");
		Prep(2, "Gemini",		"Twin's Teamwork\nTowers fire at all targets in range");
		Prep(3, "Cancer",		"Crab's Claws\nDelays target arrival");
		Prep(4, "Leo",			"Lion's Roar\nScares targets white");
		Prep(5, "Virgo",		"Maiden's Voyage\nRemoves all nebulas");
		Prep(6, "Libra",		"Scales of the Exchange\nIncreases coins to max");
		Prep(7, "Scorpius",		"Scorpion's Sting\nParalyzes all targets");
		Prep(8, "Sagittarius",	"Archer's Aim\nIgnores range and nebulas");
		Prep(9, "Capricorn",	"Horns of the Dilemma\nSwitches basic and boss targets");
		Prep(10, "Aquarius",	"Age of Aquarius\nRemove fake tower for a full upgrade");
		Prep(11, "Pisces",		"If fishes were wishes...\nCatch comets for full upgrades");
	}

	static private void Prep(int number, string sign, string text) {
		// The texture path uses the sign in lowercase, such as Images/aries. The text goes to both
		// Text and its TextBG backing.
		zodiacButtons[number].transform.FindChild("Symbol").GetComponent<RawImage>().texture	= (Texture)Resources.Load("Images/" + sign.ToLower());
		zodiacButtons[number].transform.FindChild("Text").GetComponent<Text>().text			= text;
		zodiacButtons[number].transform.FindChild("TextBG").GetComponent<Text>().text		= text;
	}

	static public void Reset() {
		for(int i = 0; i < 12; ++ i) {
			// A zero end time makes each button's fill come out at 1 or more, so the timer reads
			// as already run out.
			zodiacTimes[i]	= 0;
			zodiacButtons[i].Reset();
		}
	}

	static public void Render() {
		for(int i = 0; i < 12; ++ i) {
			zodiacButtons[i].Render();
		}
	}

	static public void CheckActivations() {
		bool allLit = true;
		bool allStuck = true;
		for(int i = 0; i < 12; ++ i) {
			allLit &= zodiacButtons[i].wasLitThisGame;
			// Render allows at most three stuck comets, so allStuck means every button is full.
			allStuck &= zodiacButtons[i].stuckCometCount > 2;
		}
		if(allLit) {
			Achievements.SetAchievement(Achievement.ACH_DEEP_DOZEN);
		}
		if(allStuck) {
			Achievements.SetAchievement(Achievement.ACH_FULLY_LOADED);
		}
	}

	/// <summary>
	/// Filled by Setup; ZodiacButton.Render picks one of them each frame.
	/// </summary>
	static public ColorBlock activeColors;
	static public ColorBlock inactiveColors;
	static public ZodiacButton[] zodiacButtons	= new ZodiacButton[12];
	/// <summary>
	/// Per-sign end times in Main.gameTime units, indexed by buttonNumber.
	/// </summary>
	static public float[] zodiacTimes			= new float[12];
}
