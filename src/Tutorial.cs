/*
 * Drives the tutorial panel from a queue of message numbers. Prep must run first: it finds the two
 * panel texts under Main.tutorial, empties the queue and builds the message table. RunTutorial
 * marks a message seen in both lists, asks for a save, queues it and opens the panel if it is
 * closed. Open stops time, shows the panel and displays the first queued message. Each later
 * StepTutorial shows the next message or, with the queue empty, hides the panel and sets the time
 * scale back to 1. EndTutorial and ShowHints empty and refill the queue.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial panel: one message for each first event, shown once while the tutorial toggle is
/// on. An open panel pauses the game; messages raised together wait their turn.
/// </summary>
public class Tutorial : MonoBehaviour {
	private static Text text;
	/// <summary>
	/// The text and its BG twin always receive the same message.
	/// </summary>
	private static Text textBG;
	/// <summary>
	/// Message numbers still to show; the front one is displayed next.
	/// </summary>
	private static Queue<int> waiting = new Queue<int>();
	private static string[] messages;

	public static void Prep() {
		text = Main.tutorial.transform.FindChild("Text").GetComponent<Text>();
		textBG = Main.tutorial.transform.FindChild("TextBG").GetComponent<Text>();
		waiting.Clear();
		// Entry 0 is empty because tutorialsSeen[0] acts as the on switch checked in RunTutorial,
		// not as a message. Entry n is shown for event n.
		messages = new string[] {
			string.Empty,
			"An enemy is coming down the star path towards you.\nYour pointer is a tower: move it close to the enemy to shoot. If an enemy reaches you, the game is over.",
			"Your first kill! Each kill pays a coin, up to your budget.\nLeft click to place a tower for one coin; click on a tower to take it away.",
			"A tower! It shoots every enemy in its range that it can see.\nEach tower holds back part of your budget, so your coins stop sooner.",
			"Coins buy upgrades on the panel: unlock the next colour, upgrade one stat for all colours, or one for this colour only.",
			"Right click, or keys 1 to 8, change your pointer's colour, and new towers take it.\nEach colour's shots do something else, but an enemy of the same colour heals from them.",
			"Your coins have reached your budget.\nSpend them, or turn the wheel to go deeper: each goal raises the budget by one.",
			"A boss! It is bigger and tougher, and may have a power of its own.\nBring many towers to bear: it drops comets when it dies.",
			"This enemy has armor: no hit takes more than your penetration, and strong hits wear it away.\nUpgrade penetration with Black, or poison it with Green.",
			"The boss dropped comets.\nCatch one with a pointer of the comet's colour before it flies away.",
			"A comet caught! It fired at every enemy and charged a zodiac sign.\nClick a charged zodiac button to use its power for 15 seconds; point at it to read what it does.",
			"Nebulas gather deeper down the star path.\nTowers can't shoot through a nebula: place them where they can see around it.",
			"Goal 98! You have gone deeper than most.\nEvery goal raises your budget: keep going deeper.",
			"Goal 331! The enemies down here are fast, tough and armored.\nUpgrade everything and keep going deeper.",
			"Goal 998! Hardly anyone gets this far.\nOnly a few goals are left to reach.",
			"A nebula is close: towers lose sight of the enemies behind it.\nVirgo's zodiac power clears the nebulas, and Sagittarius shoots through them."};
	}

	/// <summary>
	/// During a run with the toggle on, each message runs once; message 4 runs on into 5.
	/// </summary>
	public static void RunTutorial(int n) {
		// Nothing happens unless the game is running, flag 0 is set and message n is still unseen,
		// so repeated calls for the same n have no effect.
		if(!Main.isAlive || !Main.tutorialsSeen[0] || Main.tutorialsSeen[n]) {
			return;
		}
		Main.tutorialsSeen[n] = true;
		Main.tutorialsSeenThisGame[n] = true;
		Main.PrepSave();
		waiting.Enqueue(n);
		// Message 4 queues message 5 right behind it. If 5 was already seen, the recursive call
		// returns at once.
		if(n == 4) {
			RunTutorial(5);
		}
		// While the panel is open a new message only waits in the queue and appears after the
		// current ones are stepped through.
		if(!Main.tutorial.gameObject.activeSelf) {
			Open();
		}
	}

	public static void StepTutorial() {
		// One step past the last message closes the panel and resumes time.
		if(waiting.Count == 0) {
			Close();
			return;
		}
		string message = messages[waiting.Dequeue()];
		text.text = message;
		textBG.text = message;
	}

	public static void EndTutorial() {
		// Emptying the queue first means a later Open starts with no stale messages.
		waiting.Clear();
		Close();
	}

	/// <summary>
	/// Opens the panel on every message seen so far, one step at a time.
	/// </summary>
	public static void ShowHints() {
		// Starts at 1 to skip the empty entry. If nothing has been seen, Open finds an empty
		// queue, and StepTutorial closes the panel again at once with time at 1.
		for(int i = 1; i < messages.Length; i++) {
			if(Main.tutorialsSeen[i]) {
				waiting.Enqueue(i);
			}
		}
		Open();
	}

	private static void Open() {
		// Time stops before the panel shows, so the game stays paused while any message is
		// displayed.
		Time.timeScale = 0f;
		Main.tutorial.gameObject.SetActive(true);
		StepTutorial();
	}

	private static void Close() {
		Main.tutorial.gameObject.SetActive(false);
		// The time scale goes back to 1 whatever it was before the panel opened.
		Time.timeScale = 1f;
	}
}
