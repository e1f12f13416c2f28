using UnityEngine;

/// <summary>
/// The tower stats and what coins buy. Each colour has two upgrades: Upgrade1, one of the eight
/// stats that all colours share, and Upgrade2, the colour's own effect; for hue h they are stats
/// 2h and 2h + 1.
/// </summary>
public static class Upgrades {
	private static readonly string[] names = {
		"Destruction", "Refraction",	// White
		"Repetition", "Repulsion",		// Red
		"Expansion", "Detonation",		// Orange
		"Motion", "Duplication",		// Yellow
		"Conservation", "Corruption",	// Green
		"Elevation", "Restriction",		// Blue
		"Redirection", "Progression",	// Purple
		"Penetration", "Annihilation"};	// Black
	private static readonly string[] facts = {
		"damage", "special chance", "fire rate", "push back", "range", "blast radius", "shot speed", "targets",
		"coins held per tower", "poison", "tower drift", "slowing", "jump on kill", "bounces", "armor piercing", "health taken"};
	private static readonly float[] starts = {1f, 0f, 1f, 2f, 1f, 0.5f, 3f, 2f, 1f, 1f, 1f, 0.3f, 0f, 2f, 0.1f, 0.1f};
	/// <summary>
	/// What one step adds; for conservation, the share it keeps, and for the three probabilities
	/// and fractions (refraction, restriction, annihilation), the share of their way to 1 it
	/// closes, so they stay below 1.
	/// </summary>
	private static readonly float[] steps = {0.5f, 0.2f, 0.25f, 1f, 0.2f, 0.25f, 1f, 1f, 0.8f, 0.5f, 1f, 0.2f, 0.5f, 1f, 0.1f, 0.1f};

	private static float[] stats = new float[16];
	private static int[] levels = new int[16];

	public static int ColorsUnlocked { get; private set; }

	public static float destruction { get { return stats[0]; } }
	public static float refraction { get { return stats[1]; } }
	public static float repetition { get { return stats[2]; } }
	public static float repulsion { get { return stats[3]; } }
	public static float expansion { get { return stats[4]; } }
	public static float detonation { get { return stats[5]; } }
	public static float motion { get { return stats[6]; } }
	public static float duplication { get { return stats[7]; } }
	public static float conservation { get { return stats[8]; } }
	public static float corruption { get { return stats[9]; } }
	public static float elevation { get { return stats[10]; } }
	public static float restriction { get { return stats[11]; } }
	public static float redirection { get { return stats[12]; } }
	public static float progression { get { return stats[13]; } }
	public static float penetration { get { return stats[14]; } }
	public static float annihilation { get { return stats[15]; } }

	public static void Reset() {
		stats = (float[])starts.Clone();
		levels = new int[16];
		ColorsUnlocked = 1;
	}

	/// <summary>
	/// Costs grow by two coins with each step of the stat: 2, 4, 6 and so on.
	/// </summary>
	public static int Upgrade1Cost { get { return Cost(Upgrade1); } }

	public static int Upgrade2Cost { get { return Cost(Upgrade1 + 1); } }

	public static int ColorUnlockCost { get { return ColorsUnlocked * 2 + 1; } }

	private static int Upgrade1 { get { return (int)Main.pointer.currentHue * 2; } }

	private static int Cost(int stat) { return 2 + levels[stat] * 2; }

	public static string GetStrings() { return GetStrings(Main.pointer.currentHue); }

	/// <summary>
	/// Upgrade1's name, its facts, Upgrade2's name, its facts, separated by ';'.
	/// </summary>
	public static string GetStrings(Hue hue) {
		int stat = (int)hue * 2;
		return names[stat] + ";" + Facts(stat) + ";" + names[stat + 1] + ";" + Facts(stat + 1);
	}

	private static string Facts(int stat) {
		return facts[stat] + " " + stats[stat].ToString("0.##") + " > " + Next(stat).ToString("0.##");
	}

	private static float Next(int stat) {
		switch(stat) {
		case 8:		// conservation
			return stats[stat] * steps[stat];
		case 1:		// refraction
		case 11:	// restriction
		case 15:	// annihilation
			return 1f - (1f - stats[stat]) * (1f - steps[stat]);
		default:
			return stats[stat] + steps[stat];
		}
	}

	public static void AddColor() {
		if(ColorsUnlocked < 8 && Pay(ColorUnlockCost)) {
			ColorsUnlocked++;
			Main.status.SetMessages();
		}
	}

	public static void AddUpgrade1() { Buy(Upgrade1); }

	public static void AddUpgrade2() { Buy(Upgrade1 + 1); }

	/// <summary>
	/// Both upgrades of the pointer's colour, one step each, free.
	/// </summary>
	public static void FullUpgrade() {
		Step(Upgrade1);
		Step(Upgrade1 + 1);
		Main.status.SetMessages();
	}

	private static void Buy(int stat) {
		if(Pay(Cost(stat))) {
			Step(stat);
			Main.status.SetMessages();
		}
	}

	private static void Step(int stat) {
		stats[stat] = Next(stat);
		levels[stat]++;
	}

	/// <summary>
	/// The rule by which Status fills the buttons: the cost fits under both the coins and the
	/// budget. A refusal sounds as Turrets.AddTurret's does.
	/// </summary>
	private static bool Pay(int cost) {
		if(cost <= Mathf.Min(Main.money, Main.moneyMax)) {
			Main.money -= cost;
			return true;
		}
		Main.arrowHitShield.Play();
		return false;
	}
}
