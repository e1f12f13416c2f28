using UnityEngine;
using System.Collections.Generic;

public class Enemy : MonoBehaviour
{
	public Color baseColor = UnityEngine.Color.white;
	public Hue currentHue;
	
	public Color secondColor = UnityEngine.Color.white;
	public Hue secondHue;

	public bool isAlive = true;				// being alive means it's not destroyed
	public float z;							// position on the star path
	private float lastMove;					// last time the enemy was moved
	
	private float baseSpeed;				// unmodified speed
	private float speed;					// how fast the enemy moves (after modification)
	
	private float baseHealth;				// unmodified health
	private float maxHealth;					// the most health the ship can have (after modification)
	private float health;					// how much health the enemy has (decreases until 0)
	
	private float baseArmor;				// unmodified armor
	private float armor;						// reduces shot damage to penetration
	
	private const float baseSize = 0.2f;
	private const float baseScale = 0.2f / 60f;
	
	public GameObject healthBar;			// the black bar that appears above the enemy
	public GameObject armorBall;			// the armor bubble that surrounds the enemy
	public GameObject binary;				// the secondary star in a binary boss
	private bool isBoss;					// bosses are bigger, slower and have more health
	private bool baseBoss;					// unmodified boss flag
	
	private LinkedList<Shot> shots;			// what shots tagging along the enemy
	
	private LinkedList<Poison> poisons =			// active poison effects
		new LinkedList<Poison>();
	
	public LinkedList<Restriction> restrictions =	// active restriction effects
		new LinkedList<Restriction>();				// on a blue turret.
	
	public Vector2 v2pos;					// 2D pos, useful for LOS checks
	
	public BossPower bossPower;				// type of boss (gravity, pulse, etc.)
	public int bossLevel;					// level of boss (dwarf, giant, supergiant)
	private float bossScale;				// how big to draw boss
	private const float restrictionWidth = 0.05f;
	
	public List<int> pulseDir;
	public LinkedList<GameObject> pulses;
	private const float shotScale = 0.5f;
	
	public static bool isFirstKill = true;
	
	public void Prep(Hue hue, float healthBonus, float armorBonus, float speedBonus, bool isBoss, int bossLevel)
	{
		// While the Leo timer is still running, every spawned enemy is forced to white,
		// whatever hue was requested.
		currentHue = (ZodiacPanel.zodiacTimes[Zodiac.Leo] > Main.gameTime) ? Hue.White : hue;	// Leo = all enemies are white
		baseColor = Hues.GetSolid(currentHue);
		// Spawn exactly on the horizon; Render only hides an enemy when z is strictly greater than
		// depth + 100, so a new enemy is drawn at once.
		z = StarPath.depth + 100; // enemies appear on the horizon of the star path
		lastMove = Main.gameTime;
		
		baseSpeed = speedBonus;								// extra speed from the round setting
		
		baseHealth = healthBonus;						// extra health from the round setting
		
		// Green enemies never get armor, whatever the round bonus.
		baseArmor = (currentHue == Hue.Green) ? 0 : armorBonus;									// extra armor from the round setting
		
		shots = new LinkedList<Shot>();
		
		baseBoss = isBoss;
		this.bossLevel = bossLevel;
		
		SetStats();
		
		GetComponent<MeshRenderer>().material =
			(Material)Resources.Load ("Materials/Material");
		
		healthBar = (GameObject)Instantiate(Resources.Load("Black"));
		healthBar.transform.parent = transform;
		healthBar.transform.localPosition = new Vector3(0, 0, -.5f);
		
		armorBall = (GameObject)Instantiate(Resources.Load("Ball"));
		armorBall.name = "Armor";
		armorBall.transform.parent = transform;
		armorBall.transform.localPosition = Vector3.zero;
		armorBall.transform.localScale = 1.5f * (isBoss ? 2 : 1) * Vector3.one;
		armorBall.GetComponent<MeshRenderer>().material =
			(Material)Resources.Load ("Materials/Material");
		armorBall.GetComponent<MeshRenderer>().material.color = new Color(Random.value, Random.value, Random.value, 0.1f);
		armorBall.SetActive(false);
	}
	
	/// <summary>
	/// Rebuilds every derived stat from the base values, so it can be called again on a live enemy;
	/// isOriginal false skips the binary roll and the boss alert.
	/// </summary>
	public void SetStats(bool isOriginal = true)
	{
		maxHealth = baseHealth;
		
		speed = baseSpeed;
		
		armor = baseArmor;
		if(armor > 0) Tutorial.RunTutorial(8);
		
		// While the Capricorn timer runs the spawned boss flag is inverted.
		isBoss = (ZodiacPanel.zodiacTimes[Zodiac.Capricorn] > Main.gameTime) ? !baseBoss : baseBoss; // Capricorn = dirty tricks
		bossScale = 1;
		bossPower = BossPower.None;
		transform.localScale = Vector3.one / 2;
		
		// Boss particles and any binary companion from an earlier call are removed first, so
		// repeated calls do not stack them.
		Transform st = transform.FindChild("BossParticles(Clone)");
		if(st != null) {st.parent = null; Destroy(st.gameObject);}
		RemoveBinary();
		
		if(isBoss)
		{
			Tutorial.RunTutorial(7);
			
			// Bosses scale by 4 per level, e.g. level 2 gives t = 8, so health is 6 * 8 = 48 times
			// base and armor is 8 times base.
			int t = 4 * bossLevel;
			
			maxHealth = baseHealth * 6 * t;						// multiply the health by the boss level
			
			armor *= t;
			
			speed = baseSpeed / 2f;							// halve the speed
			
			string alertMsg = currentHue.ToString() + " ";
			
			if(bossLevel == 1)			// Dwarf
			{
				bossScale = 1.5f;
				alertMsg += "Dwarf";
				if(currentHue == Hue.Black)
				{
					alertMsg = "Neutron Star";
					bossPower = BossPower.Gravity;
				}
				else if(currentHue == Hue.Special)
				{
					alertMsg = "Pulsar";
					bossPower = BossPower.Pulse;
				}
			}
			else if(bossLevel == 2)		// Giant
			{
				bossScale = 2.25f;
				alertMsg += "Giant";
				if(currentHue == Hue.Black)
				{
					alertMsg = "Black Hole";
					bossPower = BossPower.Gravity;
				}
				else if(currentHue == Hue.Special)
				{
					alertMsg = "Magnetar";
					bossPower = BossPower.Pulse;
				}
			}
			else						// Supergiant
			{
				// Any level other than 1 or 2 is treated as a supergiant, but t above was already
				// computed from the original level.
				bossLevel = 3;
				bossScale = 3.0f;
				alertMsg += "Supergiant";
				if(currentHue == Hue.Black)
				{
					alertMsg = "Supermassive Black Hole";
					bossPower = BossPower.Gravity;
				}
				else if(currentHue == Hue.Special)
				{
					alertMsg = "Quasar";
					bossPower = BossPower.Pulse;
				}
			}
			
			// About a one-in-five roll, reusing baseSize (0.2) as the probability; only bosses
			// with no power can become binaries.
			if(isOriginal && bossPower == BossPower.None && Random.value < baseSize)
			{
				bossPower = BossPower.Binary;
				
				alertMsg = currentHue.ToString() + " Binary";
				// A binary is drawn between normal size and its boss size, e.g. a giant gives
				// (2.25 + 1) / 2 = 1.625.
				bossScale = (bossScale + 1) / 2;
				
				AddBinary();
			}
			
			GameObject particles = (GameObject)Instantiate(Resources.Load("BossParticles"));
			particles.transform.parent = transform;
			particles.transform.localPosition = Vector3.zero;
			
			if(isOriginal)
			{
				Main.alert.GetComponent<UnityEngine.UI.Text>().text = alertMsg;	// print out the boss name
				Main.alertTime = Main.gameTime;
				Main.enterBoss.Play();
			}
		}
		health = maxHealth;
		
		
	}
	
	public void Render()
	{
		float timeChange = Main.gameTime - lastMove;						//using the game time, change in time is measured
		lastMove = Main.gameTime;										//last time an enemy was rendered is set to the game time
		
		// The next node is saved before a node may be removed, so the walk keeps going after an
		// expired poison is removed.
		LinkedListNode<Poison> pn = poisons.First;
		LinkedListNode<Poison> pp;
		while(pn != null)
		{
			pp = pn;
			pn = pp.Next;
			
			if(pp.Value.endTime < Main.gameTime)
			{
				poisons.Remove(pp);
			}
			else
			{
				// Damage is scaled by elapsed time, so a poison deals Upgrades.corruption per
				// second for as long as it lasts.
				Damage(pp.Value.hue, Upgrades.corruption * timeChange, true);	// poison deals damage every frame
			}
			
		}
		
		float restrictionFactor = 1;
		
		if(restrictions.Count > 0)
		foreach(Restriction r in restrictions)
		{
			// Any restriction at all doubles the speed, unless a special one or a blue one on a
			// non-blue enemy is found, which slows it to 1 - Upgrades.restriction.
			restrictionFactor = 2;
			
			if( r.hue == Hue.Special ||		// special restriction always slows the enemy
				r.hue == Hue.Blue && currentHue != Hue.Blue && secondHue != Hue.Blue)
			{
				restrictionFactor = 1 - Upgrades.restriction;
				break;
			}
		}
		
		// The enemy does not move while the Scorpius timer is still running.
		if(ZodiacPanel.zodiacTimes[Zodiac.Scorpius] < Main.gameTime)
		z -= timeChange * speed * restrictionFactor;					// moves in away from the player (less depth)
		
		if(z < StarPath.depth)											// enemy reached it, you lose!
		{
			isAlive = false;
			Main.EndGame();
		}
		else if(z > StarPath.depth + 100)								// far away, not rendered and restrictions are cleared
		{
			gameObject.SetActive(false);
			RemoveAllRestrictions();
		}
		else
		{
			// The minimum enemy depth is tracked as an int, so the fractional part of z is
			// dropped.
			Enemies.minEnemyDepth = (int) Mathf.Min(Enemies.minEnemyDepth, z);
			
			gameObject.SetActive(true);
			transform.localPosition = Main.path.GetPoint(z);
			
			v2pos = new Vector2(transform.localPosition.x, transform.localPosition.y);
			
			// check if the enemy is on a turret (2D only)
			
			foreach(Turret tr in Turrets.turrets)
			{
				if(Vector2.Distance(v2pos, tr.v2pos) < 0.3f)				// the turret is considered destroyed if an enemy is on it
				{
					// While Aries is active, a non-boss enemy without a power dies on a
					// turret instead of destroying it.
					if(ZodiacPanel.zodiacTimes[Zodiac.Aries] > Main.gameTime && bossPower == BossPower.None)
					{								// Aries = SP enemies wreck turrets
						if(!isBoss)						// bosses are immune
						{
							Damage(Hue.Special, 1000000f, false);	// one-shot them
							Achievements.SetAchievement(Achievement.ACH_STAR_CRUSHER);
						}
						
					}
					else
					{
						tr.isAlive = false;												// the turret is destroyed
					}
				}
			}
			
			// set the scale
			
			float offset = z - StarPath.depth;								 //how far away the enemy is
			// Enemies grow as they approach, e.g. a normal enemy at offset 0 is 100 * 0.2/60 + 0.2
			// ≈ 0.533, and one at offset 100 is 0.2.
			float scale = (100 - offset) * baseScale + baseSize * bossScale;//how big to render it
			transform.localScale = new Vector3(scale, scale, scale); // set scale
			// Alpha is offset / 50, so it reaches 1 at offset 50 and beyond and fades out as the
			// enemy nears the player.
			GetComponent<MeshRenderer>().material.color = (currentHue != Hue.Special) ? // set color
				new Color(baseColor.r, baseColor.g, baseColor.b, offset / 50f) : //set color
				new Color(Random.value, Random.value, Random.value, offset / 50f) ; //set color (special)
			
			if(binary != null)
			{
				binary.transform.GetComponent<MeshRenderer>().material.color = // set alternate color
					new Color(secondColor.r, secondColor.g, secondColor.b, offset / 50f) ; // set color (special)
				
				binary.transform.localPosition = new Vector3(Mathf.Cos (Main.gameTime), 0, Mathf.Sin (Main.gameTime));
			}
			
			// The NaN and infinity guard covers maxHealth of zero, where this ratio cannot be
			// computed.
			float healthRatio = Mathf.Sqrt((maxHealth - health) / maxHealth);			// how low the health is (the square root
			if(!float.IsNaN(healthRatio) && !float.IsInfinity(healthRatio))				// makes the drop smoother)
			{
				healthBar.transform.localScale = new Vector3 (healthRatio, healthRatio, 1);	// set scale of the health overlay
			}																			// which is the black disc above the enemy
			
			armorBall.SetActive(armor > 0);
			
			DrawRestrictions();
			
			if(bossPower == BossPower.Gravity && ZodiacPanel.zodiacTimes[Zodiac.Aries] < Main.gameTime)
			{
				Main.turrets.Pull(transform.localPosition, timeChange, bossLevel);
			}
			else if(bossPower == BossPower.Pulse)
			{
				if(pulseDir == null)
				{
					pulseDir = new List<int>();
					// Each pulse direction is an integer from 0 to 178 degrees; Random.Range with
					// ints excludes the upper bound.
					for(int i = 0; i < bossLevel; i++) pulseDir.Add(Random.Range(0, 179));
				}
				
				// Fires on whole seconds divisible by 4 - bossLevel: every 3 s at level 1 and
				// every second at level 3.
				if(Mathf.FloorToInt(Main.gameTime) > Main.lastPulse &&
					Mathf.FloorToInt(Main.gameTime) % (4 - bossLevel) == 0)
				{
					if(pulses == null) pulses = new LinkedList<GameObject>();
					
					// The directions are used in turn, one per pulse, cycling through all of them.
					int index = (Mathf.FloorToInt(Main.gameTime) / (4 - bossLevel)) % bossLevel;
					
					if(ZodiacPanel.zodiacTimes[Zodiac.Aries] < Main.gameTime)
					{
						foreach(Turret tr in Turrets.turrets)
						{
							float angle = Mathf.Atan2(tr.v2pos.y - v2pos.y,
									tr.v2pos.x - v2pos.x) * 180 / Mathf.PI;
							
							// A turret dies if its bearing falls in the 20-degree wedge just past
							// the pulse direction; adding 180 tests the opposite beam too.
							if(angle > pulseDir[index] && angle - 20 < pulseDir[index])
							{
								tr.isAlive = false;
							}
							angle += 180;
							if(angle > pulseDir[index] && angle - 20 < pulseDir[index])
							{
								tr.isAlive = false;
							}
						}
					}
					
					GameObject pc = (GameObject)Instantiate(Resources.Load("Pulse"));
					pc.transform.parent = transform;
					pc.transform.localPosition = Vector3.zero;
					pc.transform.Rotate(new Vector3(0, 0, pulseDir[index]));
					
					
					MeshRenderer[] mrs = pc.GetComponentsInChildren<MeshRenderer>();
					foreach(MeshRenderer mr in mrs)
						mr.material.color = new Color(Random.value, Random.value, Random.value, 1);
					
					pulses.AddLast(pc);
					
				}
			}
			DrawPulses(timeChange);
		}
		
		// render the shots on the enemy
		
		LinkedListNode<Shot> sn = shots.First;
		while (sn != null) 
		{
			Shot s = sn.Value;
			sn = sn.Next;
			
			if(s.isAlive) RenderShot(s);	// a shot that has landed only waits for RemoveShots
		}
		RemoveShots();

	}
	
	/// <summary>
	/// Drops every restriction whose box is gone, whose turret is inactive, dead or not blue, white
	/// or special, out of range or out of sight; the rest are drawn as a beam.
	/// </summary>
	private void DrawRestrictions()
	{
		
		if(Time.timeScale < 1) return;									// stops restrictions during intermissions
		
		LinkedListNode<Restriction> rn = restrictions.First;
		while(rn != null)
		{
			LinkedListNode<Restriction> rp = rn;
			rn = rp.Next;
			
			GameObject b = rp.Value.box;
			
			if(b == null)
			{
				restrictions.Remove(rp);
				continue;
			}
			
			if(z > StarPath.depth + 100 || b.transform.parent == null ||
				!b.transform.parent.gameObject.activeSelf)
			{
				Destroy(b.gameObject);
				restrictions.Remove(rp);
				continue;
			}
			
			Turret t = b.transform.parent.gameObject.GetComponent<Turret>();
			
			if(!t.isAlive || (t.currentHue != Hue.Blue &&
				t.currentHue != Hue.White &&
				t.currentHue != Hue.Special) ||
				Vector2.Distance(v2pos, t.v2pos) > Upgrades.expansion * Turret.baseRange ||
				!StarPath.HasLOS(t.v2pos, v2pos))
			{
				Destroy(b.gameObject);
				restrictions.Remove(rp);
				continue;
			}
			
			Vector2 delta = t.v2pos - v2pos;
			
			// The box sits at the midpoint between turret and enemy and is stretched to 1.2 times
			// their distance.
			b.transform.position = new Vector3((t.v2pos.x - delta.x / 2),		// put at turret's x
												(t.v2pos.y - delta.y / 2),		// put at turret's y
												StarPath.depth + 50);			// put in the middle
			b.transform.up = new Vector3(delta.x, delta.y, 0);					// direction connecting them
			b.transform.localScale = new Vector3(restrictionWidth,
													delta.magnitude * 1.2f,
													restrictionWidth);			// stretch to fit
			b.transform.GetComponent<MeshRenderer>().material.color = new Color(Random.value, Random.value, Random.value, 0.5f);
			
		}
		
	}
	
	public void RemoveAllRestrictions()
	{
		foreach(Restriction r in restrictions)
		{
			if(r.box != null && r.box.transform.parent != null)
			{
				r.box.transform.parent = null;
				Destroy(r.box);
			}
		}
		restrictions.Clear();
	}
	
	/// <summary>
	/// Each pulse fades by one alpha unit per second and is destroyed once any of its renderers
	/// reaches zero.
	/// </summary>
	private void DrawPulses(float timeChange)
	{
		if(pulses != null)
		{
			LinkedListNode<GameObject> ln = pulses.First;
			while(ln != null)
			{
				LinkedListNode<GameObject> lp = ln;
				ln = ln.Next;
				
				bool keep = true;
				MeshRenderer[] mrs = lp.Value.GetComponentsInChildren<MeshRenderer>();
				foreach(MeshRenderer mr in mrs)
				{
					float aValue = mr.material.color.a - timeChange;
					keep &= aValue > 0;
					
					if(keep)
					{
						mr.material.color = new Color(Random.value, Random.value, Random.value, aValue);
					}
				}
				
				if(!keep)
				{
					pulses.Remove(lp);
					lp.Value.transform.parent = null;
					Destroy(lp.Value);
				}
			}
		}
	}
	
	public void RemoveAllPulses()
	{
		if(pulses != null)
		{
			LinkedListNode<GameObject> ln = pulses.First;
			while(ln != null)
			{
				LinkedListNode<GameObject> lp = ln;
				ln = ln.Next;
				
				pulses.Remove(lp);
				lp.Value.transform.parent = null;
				Destroy(lp.Value);
				
			}
		}
	}
	
	public void AddShot(Shot shot)
	{
		shots.AddFirst(shot);
		// Placing the shot in the same call avoids a frame where it sits at its old spot.
		RenderShot(shot);	// move it immediately , so you can't tell it is missing for a frame
	}
	
	private void RenderShot(Shot shot)					// render any shots stuck to the ship
	{
		// Shots travel Upgrades.motion units per second of game time toward the enemy.
		float timeChange = (Main.gameTime - shot.lastMove) * Upgrades.motion;	//using the game time, change in time is measured
		shot.lastMove = Main.gameTime;
		
		Vector2 shotPos = new Vector2(shot.transform.localPosition.x, shot.transform.localPosition.y);
		
		float dist = Vector2.Distance(shotPos, v2pos);					// how far the shot is
		// Within one step plus 0.1 the shot counts as arrived and its hit effects apply; otherwise
		// it only moves closer.
		if(dist > timeChange + 0.1f)									// to the center of the enemy
		{
			shotPos = Vector2.Lerp(shotPos, v2pos, timeChange / dist);
			shot.transform.localPosition = new Vector3(shotPos.x, shotPos.y, shot.transform.localPosition.z);
			shot.transform.localPosition = Vector3.Lerp(shot.transform.localPosition, // move it towards
					transform.localPosition, timeChange / dist);				  // the ship
			
			float offset = shot.transform.localPosition.z - StarPath.depth;
			shot.transform.Rotate(new Vector3(0, 0, 9));					// keep rotating
			shot.transform.localScale = new Vector3(((100 - offset) * baseScale + baseSize) * shotScale,	// set scale
					((100 - offset) * baseScale + baseSize) * shotScale,
					((100 - offset) * baseScale + baseSize) * shotScale);
			shot.GetComponent<MeshRenderer>().material.color =
				(!shot.isSpecial) ? // set color
				new Color(shot.baseColor.r, shot.baseColor.g, shot.baseColor.b, offset / 50f) : //set color
				new Color(Random.value, Random.value, Random.value, offset / 50f) ; //set color (special)
		}
		else
		{
			shot.hits++;
			
			// Only special and purple shots survive a hit, and only for up to Upgrades.progression
			// hits, and then only if Redirect finds a target.
			shot.isAlive = ((shot.isSpecial || shot.hue == Hue.Purple) &&
							shot.hits <= Upgrades.progression);			// purple tagalongs redirect to nearby enemies
			
			if(shot.isAlive) shot.isAlive = Redirect(shot, Turret.baseRange * Upgrades.expansion);
			
			if(!shot.isAlive)
			{							// orange tagalongs detonate when they hit the enemy
				if(shot.isSpecial || shot.hue == Hue.Orange)
				{
					Effects.AddDetonation(shot.transform.localPosition);
					foreach(Enemy other in Enemies.enemies)
					{
						if(this != other)
						{
							float dist2 = Vector2.Distance(other.v2pos, shotPos);
							if(dist2 < Upgrades.detonation)
							{
								// Detonation damage falls off linearly, from 1 at the centre to 0
								// at Upgrades.detonation distance.
								other.Damage((shot.isSpecial)? Hue.Special : shot.hue, 1 -
										dist2 / Upgrades.detonation, false);
							}
						}
					}
				}
			}
			
			if(shot.isSpecial || shot.hue == Hue.Black)
			{
				// A black shot multiplies the health of a black enemy by 1 + annihilation; a
				// special shot, or any enemy of another hue, gets 1 - annihilation.
				health *= ((!shot.isSpecial && currentHue == Hue.Black) ?
					1 + Upgrades.annihilation:		// it heals it
					1 - Upgrades.annihilation);		// black tagalong damages and heals wrong enemies
				
				health= Mathf.Min(health, maxHealth); // health over max is not allowed
			}
			
			shot.isAlive = false;								// the tagalong is destroyed
			Damage((shot.isSpecial)? Hue.Special : shot.hue, Upgrades.destruction, false);
														// the tagalong does damage equal to the turret's
														// destruction level (+turret bonus, if applicable)
			
			if(isAlive)
			{
				if(shot.isSpecial || shot.hue == Hue.Red)
				{
					if(!shot.isSpecial && (currentHue == Hue.Red || secondHue == Hue.Red)) z -= 1;		// red shots hurt
					else z = Mathf.Min(StarPath.depth + 99, z + Upgrades.repulsion);									// and red tagalongs repel
				}
				
				if(shot.isSpecial || shot.hue == Hue.Green)
				{
					Poison p = new Poison();
					p.hue = (shot.isSpecial)? Hue.Special : shot.hue;
					p.endTime = Main.gameTime + Upgrades.corruption;
					
					poisons.AddLast(p);
				}
				
				if(shot.isSpecial || shot.hue == Hue.Blue)
				{
					if(shot.turret != null)
					{
						// Only one restriction per turret per enemy; a second blue hit from the
						// same turret adds nothing.
						bool exists = false;
						foreach(Restriction res in restrictions)
							if(res.box != null && res.box.transform.parent != null && res.box.transform.parent.gameObject == shot.turret.gameObject)
						{											// restriction exists already so don't copy it
							exists = true;
							break;
						}
						
						if(!exists)
						{
							GameObject restricBox = (GameObject)Instantiate(Resources.Load("Box"));
							restricBox.transform.GetComponent<MeshRenderer>().material.color = Hues.GetSolid(Hue.Blue);
							restricBox.transform.parent = shot.turret.transform;
							
							Restriction restriction = new Restriction();
							restriction.box = restricBox;
							restriction.hue = (shot.isSpecial)? Hue.Special : shot.hue;
							restrictions.AddLast(restriction);
						}
					}
				}
			}
		}
	}
	
	public void Damage(Hue hue, float d, bool dot = false)							// when the enemy takes damage
	{
		if(isAlive)														// only applies if enemy is not destroyed
		{
			// A hit whose hue matches either hue of the enemy heals it instead; white and special
			// hits never heal.
			if( hue != Hue.White &&
				hue != Hue.Special &&
				(hue == currentHue || hue == secondHue))				// matching colors allow the enemy to heal
			{
				health += d;
				health = Mathf.Min(health, maxHealth);
				return;													// no further action is taken
			}
			
			// Armor caps a direct hit at Upgrades.penetration, and hits over half the destruction
			// level wear it down by 0.1 + penetration.
			if(!dot && armor > 0)										// armor doesn't reduce damage over time
			{
				if(d > .5f * Upgrades.destruction)
					armor -= .1f + Upgrades.penetration;
				
				d = Mathf.Min(d, Upgrades.penetration);
			}
			
			health -= d;												// health decreases by damage
			
			if(health <= 0)												// less health than 0, enemy is destroyed
			{
				isAlive = false;
				
				// Money goes up by one, capped below moneyMax by turrets * conservation, e.g.
				// money 5, max 20, 3 turrets, conservation 1 gives min(6, 17) = 6; the Max below
				// means the cap never lowers money.
				int earned = Mathf.Min(Main.money + 1, Main.moneyMax - Mathf.FloorToInt(Turrets.turrets.Count * Upgrades.conservation));
				
				Main.money = Mathf.Max(Main.money, earned);				// The player earns money
				Main.status.SetMessages();
				
				if(Upgrades.redirection > 0)
				{
					foreach(Shot s in shots) Redirect(s, Upgrades.redirection);
				}
				
				foreach(Shot s in shots) s.isAlive = false;				// tagalongs are destroyed
				
				if(isBoss)												// bosses spawn comets
				{
					Comets.AddComets(this);
				}
				
				if(isFirstKill) Tutorial.RunTutorial(2);
				else if(!Main.tutorialsSeenThisGame[5]) Tutorial.RunTutorial(4);
				else Tutorial.RunTutorial(5);
				isFirstKill = false;
			}
		}
	}
	
	public bool Redirect(Shot s, float range)			// redirects a tagalong from this enemy to another nearby enemy
	{
		if(s.isAlive)
		{
			bool checkDown = s.isRedir;
			bool fromAbove = s.isDown;
			
			Vector2 shotPos = new Vector2(s.transform.localPosition.x, s.transform.localPosition.y);
			
			bool isAbove = false;
			foreach(Enemy other in Enemies.enemies)
			{
				// isAbove turns true once this enemy has been passed in list order, so that order
				// decides above and below.
				isAbove |= other == this;
				if(other != this && other.gameObject.activeSelf)
				{
					// A shot that was already redirected may only jump to the opposite side of the
					// list from its last jump.
					if(!checkDown || isAbove != fromAbove)	// redirects must be 1 enemy above then 1 enemy below
					{										// doesn't always happen because you mostly hit bottom enemies
						if(Vector2.Distance(other.v2pos, shotPos) <= range &&
							StarPath.HasLOS(shotPos, other.v2pos))
						{
							GameObject newShot = GameObject.Instantiate(s.gameObject);
							newShot.GetComponent<Shot>().isRedir = true;
							newShot.GetComponent<Shot>().isDown = isAbove;
							
							other.shots.AddLast(newShot.GetComponent<Shot>());
							return true;
						}
					}
				}
			}
		}
		return false;
	}
	
	public void RemoveAllShots()
	{
		foreach(Shot s in shots) s.isAlive = false;
		RemoveShots();
	}
	
	public void RemoveShots()
	{
		LinkedListNode<Shot> sn = shots.First;
		while(sn != null)
		{
			LinkedListNode<Shot> sp = sn;
			sn = sn.Next;
			
			if(!sp.Value.isAlive)
			{
				sp.Value.transform.parent = null;
				Destroy(sp.Value.gameObject);
				sp.Value = null;
				shots.Remove(sp);
			}
		}
	}
	
	public void AddBinary()
	{
		// Random.Range with ints gives 1 to 5, so the companion never takes palette index 0, 6, 7
		// or 8.
		secondHue = (Hue) Random.Range(1, 6);
		secondColor = Hues.GetSolid(secondHue);
		
		binary = (GameObject)Instantiate(Resources.Load("Ball"));
		binary.name = "Binary";
		binary.transform.parent = transform;
		binary.transform.localScale = 0.8f * Vector3.one;
		binary.GetComponent<MeshRenderer>().material =
			(Material)Resources.Load ("Materials/Material");
	}
	
	public void RemoveBinary()
	{
		secondHue = Hue.White;
		if(binary != null)
		{
			binary.transform.parent = null;
			Destroy(binary);
			binary = null;
		}
		
	}
	
}
