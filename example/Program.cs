/*
 * Turns each typed line into simulated input, a UI change or a posted Steam callback, then
 * advances the engine and reports. Main builds the scene and steps one frame before reading the
 * first command. Run sets Input or the event system's pointerOver, steps one or more frames, then
 * prints Show's report for "show" and "quit" once the engine has quit. Its return value ends
 * Main's loop.
 */
using System;
using System.Globalization;
using System.IO;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scene, runs 0.02 s frames and takes the player's typed commands, one a
/// line, each one frame.
/// </summary>
public static class Program {
	public const float frameTime = 0.02f;

	public static void Main() {
		Scene.Build();
		Engine.Step(frameTime);
		string line;
		// The loop stops at the end of input or as soon as Run returns false after a quit.
		while((line = Console.ReadLine()) != null && Run(line, Console.Out)) {
		}
	}

	/// <summary>
	/// Runs one command; false once the game has quit.
	/// </summary>
	public static bool Run(string line, TextWriter output) {
		// Empty entries are dropped, so "move  10  20" still gives three words. A blank line gives
		// none, which the switch reads as the empty string and answers with the command list.
		string[] words = line.Trim().Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
		// Every command but "wait N" advances exactly one frame below.
		int frames = 1;
		switch(words.Length == 0 ? string.Empty : words[0]) {
		case "move":
			Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
			// Clearing pointerOver puts the pointer over the world, so the event system sees no UI
			// object under it.
			Scene.eventSystem.pointerOver = null;
			break;
		case "click":
			Input.ReleaseButton(0);
			break;
		case "right":
			Input.ReleaseButton(1);
			break;
		case "key":
			Input.ReleaseKey(words[1]);
			break;
		case "wheel":
			Input.Scroll(Number(words[1]));
			break;
		case "button":
		case "hover":
			// "button" and "hover" aim at an object by name; when none is found, the command
			// prints a note and steps no frame.
			GameObject target = GameObject.Find(words[1]);
			if(target == null) {
				output.WriteLine("no " + words[1] + " on the screen");
				return true;
			}
			// Scene places UI objects at screen pixels, so the object's position is also its
			// pointer position.
			Input.mousePosition = target.transform.position;
			Scene.eventSystem.pointerOver = target;
			if(words[0] == "button") {
				// "button" spends one frame over the target before the release, and the loop below
				// steps a second frame, so a "button" command takes two frames.
				Engine.Step(frameTime);
				Input.ReleaseButton(0);
			}
			break;
		case "set":
			// Only the object named Toggle is treated as a toggle, and any value but "0" turns it
			// on. Every other name is taken as a slider and given the number.
			if(words[1] == "Toggle") {
				Scene.objects[words[1]].GetComponent<Toggle>().isOn = words[2] != "0";
			} else {
				Scene.objects[words[1]].GetComponent<Slider>().value = Number(words[2]);
			}
			break;
		case "overlay":
			SteamAPI.Post(new GameOverlayActivated_t { m_bActive = 1 });
			break;
		case "wait":
			// A count of zero or less steps no frame at all.
			frames = int.Parse(words[1]);
			break;
		case "show":
			break;
		default:
			output.WriteLine("commands: move X Y, click, right, key NAME, wheel D, button NAME, hover NAME, set NAME VALUE, overlay, wait N, show");
			return true;
		}
		// Stepping stops at the quit, so "wait 500" ends early when the game quits partway.
		for(int i = 0; i < frames && !Engine.hasQuit; i++) {
			Engine.Step(frameTime);
		}
		// The report comes after the frame has run, so it shows the state that follows the
		// command.
		if(words[0] == "show") {
			Show.Print(output);
		}
		if(Engine.hasQuit) {
			output.WriteLine("quit");
		}
		return !Engine.hasQuit;
	}

	static float Number(string word) {
		// The invariant culture reads "0.5" the same whatever the system's decimal separator.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}
}
