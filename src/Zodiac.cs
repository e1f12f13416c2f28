using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One constellation: its stars laid out on the screen, and the lines that join them. The sign
/// numbers follow ZodiacPanel.Setup.
/// </summary>
public class Zodiac {
	public const int Aries = 0;
	public const int Taurus = 1;
	public const int Gemini = 2;
	public const int Cancer = 3;
	public const int Leo = 4;
	public const int Virgo = 5;
	public const int Libra = 6;
	public const int Scorpius = 7;
	public const int Sagittarius = 8;
	public const int Capricorn = 9;
	public const int Aquarius = 10;
	public const int Pisces = 11;

	/// <summary>
	/// The towers fill this share of the view, so none sits on its edge.
	/// </summary>
	private const float fit = 0.8f;

	private int number;
	private List<int> lines;
	private List<ZodiacStar> stars = new List<ZodiacStar>();
	private List<Vector2> positions = new List<Vector2>();

	/// <summary>
	/// Reads one star a line, skipping '//' lines; a line of four fields starts with the star's
	/// name. A line code joins star code / 100 to star code % 100.
	/// </summary>
	public Zodiac(int number, List<int> lines, string starTable, bool offset) {
		this.number = number;
		this.lines = lines;
		foreach(string line in starTable.Split('\n')) {
			if(line.StartsWith("//")) {
				continue;
			}
			string[] fields = line.Split('\t');
			stars.Add(fields.Length > 3 ?
				new ZodiacStar(offset, fields[1], fields[2], fields[3], fields[0]) :
				new ZodiacStar(offset, fields[0], fields[1], fields[2]));
		}
		Layout();
	}

	/// <summary>
	/// Right ascension grows to the left, as on a sky chart; one minute of it is 15 minutes of arc,
	/// narrowed by the cosine of the declination. The shape is centred and scaled to fit the view
	/// of 13 by 10 world units.
	/// </summary>
	private void Layout() {
		float declination = 0f;
		foreach(ZodiacStar star in stars) {
			declination += star.pos.y / stars.Count;
		}
		float narrowing = -15f * Mathf.Cos(declination / 60f * Mathf.Deg2Rad);
		Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 max = new Vector2(float.MinValue, float.MinValue);
		foreach(ZodiacStar star in stars) {
			Vector2 p = new Vector2(star.pos.x * narrowing, star.pos.y);
			positions.Add(p);
			min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
			max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
		}
		Vector2 centre = (min + max) / 2f;
		float scale = fit * Mathf.Min(6.5f * 2f / (max.x - min.x), 5f * 2f / (max.y - min.y));
		for(int i = 0; i < positions.Count; i++) {
			positions[i] = (positions[i] - centre) * scale;
		}
	}

	/// <summary>
	/// One free tower a star, bound to this sign, so Turrets.Render removes them when it ends.
	/// </summary>
	public void AddTurrets() {
		for(int i = 0; i < stars.Count; i++) {
			Main.turrets.AddTurret(positions[i], stars[i].hue, stars[i].name, true, number);
		}
	}

	/// <summary>
	/// Each line is a stretched box, drawn as StarPath.BuildPathCube draws the path, which Effects
	/// fades by its name.
	/// </summary>
	public void AddEffect() {
		foreach(int line in lines) {
			Vector3 start = new Vector3(positions[line / 100].x, positions[line / 100].y, StarPath.depth + 100);
			Vector3 end = new Vector3(positions[line % 100].x, positions[line % 100].y, StarPath.depth + 100);
			GameObject box = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Box"));
			box.name = "Zodiac";
			box.transform.parent = Main.effects.transform;
			box.transform.localScale = new Vector3(0.05f, (end - start).magnitude / 2, 0.05f);
			box.transform.localPosition = start + (end - start) / 2;
			box.transform.up = end - start;
			Effects.AddEffect(box);
		}
	}
}
