/*
 * Builds the GameObjects the game scripts look up, records each one by name in objects, and
 * returns the Main attached to the camera. Make creates, positions and registers each object.
 * Button adds an Image and a Button to it, and Texts lays out labels, each with a "BG" twin, 20
 * pixels apart. Main is attached once every named object exists, and the two game-panel buttons
 * are then wired to its Restart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Unity's part of the game: the scene that Main.Start, Status and Tutorial look up. UI objects
/// sit at screen pixels, origin bottom left.
/// </summary>
public static class Scene {
	/// <summary>
	/// One entry a name: names used more than once, such as "Text" and "TextBG", keep only the last
	/// object made, the zodiac button's. Scripts reach the others through their parent with
	/// FindChild.
	/// </summary>
	public static Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
	public static EventSystem eventSystem;

	public static Main Build() {
		// Clearing first lets Build run again without entries from an earlier scene.
		objects.Clear();
		GameObject camera = Make("Main Camera", null);
		camera.AddComponent<Camera>();
		// Kept so that commands can set pointerOver on it.
		eventSystem = Make("EventSystem", null).AddComponent<EventSystem>();
		Make("Pointer", null).AddComponent<MeshRenderer>();
		// These containers sit at the origin and get no components here.
		foreach(string name in new string[] {"Range", "Path", "Turrets", "Enemies", "Shots", "Effects", "Nebulas", "SlowStars"}) {
			Make(name, null);
		}
		Make("Alert", null, 390, 300).AddComponent<Text>();

		Transform status = Make("StatusPanel", null).transform;
		// Stacked downwards: Depth at 580, Max at 560, TurretText at 540 and Coins at 520.
		Texts(status, 90, 580, "Depth", "Max", "TurretText", "Coins");
		// Each upgrade button carries its label as a child at its own position, and its facts text
		// sits 30 pixels lower under the status panel.
		Texts(Button("Upgrade1", status, 690, 560).transform, 690, 560, "Upgrade1Text");
		Texts(status, 690, 530, "Upgrade1Facts");
		Texts(Button("Upgrade2", status, 690, 480).transform, 690, 480, "Upgrade2Text");
		Texts(status, 690, 450, "Upgrade2Facts");
		Texts(Button("Unlock", status, 690, 400).transform, 690, 400, "UnlockText");
		Texts(status, 690, 370, "UnlockFacts");
		Button("Clear", status, 690, 320);
		Button("Hints", status, 690, 280);

		GameObject tutorial = Make("TutorialPanel", null, 390, 150);
		tutorial.AddComponent<Tutorial>();
		Texts(tutorial.transform, 390, 150, "Text");
		Make("TutorialPointer", tutorial.transform, 390, 100).AddComponent<Image>();

		Transform game = Make("GamePanel", null).transform;
		Texts(Button("NewGame", game, 390, 340).transform, 390, 340, "Text");
		Texts(Button("ContinueButton", game, 390, 300).transform, 390, 300, "Text");
		// The toggle starts on and both sliders at full.
		Make("Toggle", game, 390, 240).AddComponent<Toggle>().isOn = true;
		Make("SoundSlider", game, 390, 210).AddComponent<Slider>().value = 1f;
		Make("MusicSlider", game, 390, 180).AddComponent<Slider>().value = 1f;

		// A single zodiac button, Zodiac0, is made, with its symbol at the same spot and its text
		// 110 pixels to the right.
		GameObject zodiac = Button("Zodiac0", Make("ZodiacPanel", null).transform, 20, 560);
		zodiac.AddComponent<ZodiacButton>();
		Make("Symbol", zodiac.transform, 20, 560).AddComponent<RawImage>();
		// Texts returns the last text it made, here "Text". Its "BG" twin is fetched through the
		// button, because the dictionary entry for "TextBG" is this one too. Both start fully
		// transparent.
		Texts(zodiac.transform, 130, 560, "Text").color = Color.clear;
		zodiac.transform.FindChild("TextBG").GetComponent<Text>().color = Color.clear;

		Input.mousePosition = new Vector3(390, 300, 0);
		// Main is attached after every object it may look up is registered and the mouse has been
		// placed.
		Main main = camera.AddComponent<Main>();
		objects["NewGame"].GetComponent<Button>().onClick.AddListener(() => main.Restart());
		// The continue button passes true to Restart, while the new-game button uses Restart's
		// default.
		objects["ContinueButton"].GetComponent<Button>().onClick.AddListener(() => main.Restart(true));
		return main;
	}

	static GameObject Make(string name, Transform parent, float x = 0, float y = 0) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.position = new Vector3(x, y, 0);
		// Registering an existing name replaces the earlier entry, though the earlier object stays
		// in the scene.
		objects[name] = g;
		return g;
	}

	static GameObject Button(string name, Transform parent, float x, float y) {
		GameObject g = Make(name, parent, x, y);
		g.AddComponent<Image>();
		g.AddComponent<Button>();
		return g;
	}

	/// <summary>
	/// Each text with its "BG" twin, one under another; returns the last text.
	/// </summary>
	static Text Texts(Transform parent, float x, float y, params string[] names) {
		// With no names this stays null and is returned as null.
		Text text = null;
		foreach(string name in names) {
			text = Make(name, parent, x, y).AddComponent<Text>();
			// The twin shares the text's position exactly.
			Make(name + "BG", parent, x, y).AddComponent<Text>();
			// The next pair goes 20 pixels lower, for example 580, then 560, then 540.
			y -= 20;
		}
		return text;
	}
}
