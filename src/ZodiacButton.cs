/*
 * One of the twelve sign buttons: it gathers caught comets into up to three charge slots beside
 * itself, shows its description on hover while charged, and on click spends one charge to start
 * its sign's effect. ZodiacPanel.Render calls Render every frame. Render moves comets toward their
 * slots, marks the ones that arrive, destroys dead ones, and refreshes the button's colors and
 * timer fill. Clicking and Reset only flag comets as dead, so comets leave the list only inside
 * Render.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ZodiacButton : MonoBehaviour
	, IPointerEnterHandler
	, IPointerExitHandler
	, IPointerClickHandler {
	/// <summary>
	/// A button numbered -1 counts as charged for clicks and colors.
	/// </summary>
	private const int		testZodiacNumber = -1;
	/// <summary>
	/// Run time of an activated sign in Main.gameTime units, and also the span of the button's fill
	/// animation.
	/// </summary>
	public const int		zodiacRunTime = 15;

	public int				buttonNumber;
	public LinkedList<Comet>		comets						= new LinkedList<Comet>();
	/// <summary>
	/// Comets sitting in their slots as of the last Render, capped at three by Render.
	/// </summary>
	public int				stuckCometCount;
	/// <summary>
	/// Set once the button holds a charge and stays set until Reset; CheckActivations reads it.
	/// </summary>
	public bool				wasLitThisGame;

	/// <summary>
	/// The description shows on hover only while charged, and leaving the button always hides it.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData) {
		if(stuckCometCount > 0) {
			transform.FindChild("Text")		.GetComponent<Text>().color = Color.white;
			transform.FindChild("TextBG")	.GetComponent<Text>().color = Color.black;
		}
	}

	public void OnPointerExit(PointerEventData eventData) {
		transform.FindChild("Text")		.GetComponent<Text>().color = Color.clear;
		transform.FindChild("TextBG")	.GetComponent<Text>().color = Color.clear;
	}

	public void OnPointerClick(PointerEventData eventData) {
		// Spends the first stuck comet in list order. Render then removes it and moves the
		// remaining ones into lower slots.
		if((Main.isAlive && stuckCometCount > 0) || buttonNumber == testZodiacNumber) {
			ActivateZodiac();
			LinkedListNode<Comet> cometNode = comets.First;
			while(cometNode != null && !cometNode.Value.isStuck) {
				cometNode = cometNode.Next;
			}
			if(cometNode != null) {
				cometNode.Value.isStuck = false;
				cometNode.Value.isAlive = false;
			}
		} else if(Main.isAlive && Application.isEditor) {
			ActivateZodiac();
		}
	}

	public void ActivateZodiac() {
		Zodiacs.zodiac[buttonNumber].AddTurrets();
		Zodiacs.zodiac[buttonNumber].AddEffect();
		// The end time set here is what Render turns into the button's fill.
		ZodiacPanel.zodiacTimes[buttonNumber] = Main.gameTime + zodiacRunTime;

		switch(buttonNumber) {
		// Aries
		case Zodiac.Aries:
			break;
		// Taurus
		case Zodiac.Taurus:
			break;
		// Gemini
		case Zodiac.Gemini:
			break;
		// Cancer
		case Zodiac.Cancer:
			break;
		// Leo
		case Zodiac.Leo:
			// Leo turns every enemy white and strips its boss power.
			foreach(Enemy enemy in Enemies.enemies) {
				enemy.currentHue	= Hue.White;
				enemy.baseColor		= Hues.GetSolid(Hue.White);
				enemy.bossPower		= BossPower.None;
			}
			break;
		// Virgo
		case Zodiac.Virgo:
			Main.path.HideAllNebulas();
			break;
		// Libra
		case Zodiac.Libra:
			Main.money = Main.moneyMax;
			Main.status.SetMessages();
			break;
		// Scorpius
		case Zodiac.Scorpius:
			// Scorpius also restarts the Cancer timer.
			ZodiacPanel.zodiacTimes[Zodiac.Cancer] = Main.gameTime + zodiacRunTime;
			break;
		// Sagittarius
		case Zodiac.Sagittarius:
			break;
		// Capricorn
		case Zodiac.Capricorn:
			foreach(Enemy enemy in Enemies.enemies) {
				// Capricorn has each enemy recompute its stats.
				enemy.SetStats();
			}
			break;
		// Aquarius
		case Zodiac.Aquarius:
			// Aquarius restarts the Aries timer as well. Range's int max is exclusive, so any
			// turret may be picked; the sign's own turrets were just added, so there is one.
			ZodiacPanel.zodiacTimes[Zodiac.Aries] = Main.gameTime + zodiacRunTime;
			int randomFakeTowerIndex = UnityEngine.Random.Range(0, Turrets.turrets.Count);
			LinkedListNode<Turret> turretNode = Turrets.turrets.First;
			// A linked list has no indexer, so the loop steps node by node to the chosen index.
			for(int i = 0; i < randomFakeTowerIndex; ++i) {
				turretNode = turretNode.Next;
			}
			turretNode.Value.isFake = true;
			break;
		// Pisces = 11
		}
	}

	public void Render() {
		// The stuck count is rebuilt from zero. The previous value lets Render spot new charges
		// and the first charge.
		int previousStuckCometCount = stuckCometCount;
		stuckCometCount = 0;

		LinkedListNode<Comet> cometNode = comets.First;
		while(cometNode != null) {
			// Next is read before this node may be removed.
			LinkedListNode<Comet> thisCometNode	= cometNode;
			cometNode							= cometNode.Next;
			Comet			comet				= thisCometNode.Value;
			float x								= transform.position.x;
			// Offsets are given in a 780×600 reference layout scaled to the screen, then turned
			// into viewport fractions. With 0, 1 or 2 comets already stuck ahead in the list, this
			// comet sits 70, 100 or 130 reference pixels right of the button and 25 below it.
			x									+= (70 + stuckCometCount * 30) * Screen.width / 780f;
			x									/= Screen.width;
			float y								= transform.position.y;
			y									+= -25f * Screen.height / 600f;
			y									/= Screen.height;
			comet.zodiacPos						= (Vector2)Camera.main.ViewportToWorldPoint(new Vector3(x, y, StarPath.depth + 50));
			// Lerp clamps its factor to 1, so a comet reaches its slot one time unit after
			// catchTime and then follows the slot.
			Vector2 pos							= Vector2.Lerp(comet.startPos, comet.zodiacPos, Main.gameTime - comet.catchTime);
			if(Vector2.Distance(pos, comet.zodiacPos) < .01f) {
				// A comet that arrives when three are already stuck ahead of it is discarded,
				// which caps charges at three.
				if(stuckCometCount > 2) {
					comet.isAlive				= false;
					comet.isStuck				= false;
				} else if(!comet.isStuck) {
					comet.isStuck				= true;
					ParticleSystem particle		= comet.GetComponent<ParticleSystem>();
					ParticleSystem.EmissionModule emission		= particle.emission;
					emission.rateOverTime		= 50;
					ParticleSystem.MainModule main				= particle.main;
					main.startSpeed				= 25;
					// The activation sound plays only when the button goes from no charge to
					// charged.
					if(previousStuckCometCount == 0) {
						Main.activateConstellation.Play();
					}
				}
			}
			comet.transform.localPosition		= new Vector3(pos.x, pos.y, StarPath.depth + 10);
			if(!comet.isAlive) {
				// The comet is detached and its emission stopped, so its particles fade for one
				// second before the object is destroyed.
				comet.transform.parent			= null;
				ParticleSystem.EmissionModule emission		= comet.GetComponent<ParticleSystem>().emission;
				emission.rateOverTime			= 0;
				Destroy(comet.gameObject, 1);
				comets.Remove(thisCometNode);
			} else if(comet.isStuck) {
				++stuckCometCount;
			}
		}

		// The flag is sticky until Reset. The achievements are checked whenever a charge is added,
		// so the last sign to fill up is seen too.
		wasLitThisGame |= stuckCometCount > 0;
		if(stuckCometCount > previousStuckCometCount) {
			ZodiacPanel.CheckActivations();
		}

		GetComponent<Button>().colors	= (stuckCometCount > 0 || buttonNumber == testZodiacNumber) ? ZodiacPanel.activeColors : ZodiacPanel.inactiveColors;
		// Fill is 0 at activation and 1 once zodiacRunTime has passed. For example, 5 units after
		// activation it is (10 - 15) / -15 = 1/3.
		GetComponent<Image>().fillAmount = (ZodiacPanel.zodiacTimes[buttonNumber] - Main.gameTime - zodiacRunTime) / -zodiacRunTime;
	}

	/// <summary>
	/// Comets are only flagged here, and the next Render removes them.
	/// </summary>
	public void Reset() {
		wasLitThisGame = false;
		foreach(Comet comet in comets) {
			comet.isAlive = false;
		}
	}
}
