/*
 * Represents one tower, and the same class also serves as the player's pointer. A tower holds a
 * hue and a 2D position, drifts in depth, and each frame picks enemies in range and spawns Shot
 * objects at them. Prep sets it up after placement; Render resizes and fades it by distance from
 * the path depth and hides it outside the 100-unit window. Pull drags it toward a point and kills
 * it once it gets close. Comparisons with Main.pointer stop the pointer from drifting or showing a
 * placement ring.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class Turret : MonoBehaviour {

    public Hue currentHue;
    float nextShotTime;
    /// <summary>
    /// Position in the x-y plane used for range, line of sight and Pull; Pull keeps it in step with
    /// the transform.
    /// </summary>
    public Vector2 v2pos;
    LinkedList<Enemy> targets = new LinkedList<Enemy>();
    float lastMove;
    bool isSpecial;
    public bool isFake;
    const float baseSize = 0.2f;
    /// <summary>
    /// Scale grows by this for each unit nearer the path depth: 0.2 at relative depth 100 and 0.53
    /// at 0.
    /// </summary>
    const float baseScale = 0.2f / 60;
    Color baseColor = Color.white;
    public bool isAlive = true;
    public int zodiacNumber = -1;
    static float baseReloadTime = 2f;
    public static float baseRange = 1.5f;

    public void Prep(Hue hue) {
        var material = Resources.Load("Materials/Material") as Material;
        GetComponent<MeshRenderer>().material = material;
        currentHue = hue;
        baseColor = Hues.GetSolid(currentHue);
        nextShotTime = 0;
        v2pos = new Vector2(transform.localPosition.x, transform.localPosition.y);
        lastMove = Main.gameTime;
        if (this != Main.pointer) { Effects.AddRing(transform.localPosition, true); }
        Render();
    }

    /// <summary>
    /// Cycles only through unlocked hues: with 3 unlocked, hue 2 wraps to 0.
    /// </summary>
    public void IncrementHue() { SetHue((Hue)((((int)currentHue) + 1) % Upgrades.ColorsUnlocked)); }

    public void SetHue(Hue hue){
        currentHue = hue;
        baseColor = Hues.GetSolid(currentHue);
        Render();
    }

    public void Render(){
        // Drift is elapsed time times elevation times 5, toward depth + 50 when elevation is
        // positive. lastMove is reset so each call adds only the new time.
        if (this != Main.pointer) { var move = new Vector3(0, 0, (Main.gameTime - lastMove) * Upgrades.elevation * 5); transform.localPosition += transform.localPosition.z < StarPath.depth + 50 ? move : -move; }
        lastMove = Main.gameTime;
        float depth = transform.localPosition.z - StarPath.depth;
        if (depth < 0 || depth > 99) {
            gameObject.SetActive(false);
        } else {
            gameObject.SetActive(true);
            // Relative depth 0 gives scale 0.53 and 99 gives 0.20; alpha rises with depth and
            // reaches the 0.75 cap at 37.5.
            transform.localScale = new Vector3(((100 - depth) * baseScale) + baseSize, ((100 - depth) * baseScale) + baseSize, ((100 - depth) * baseScale) + baseSize);
            GetComponent<MeshRenderer>().material.color = new Color(baseColor.r, baseColor.g, baseColor.b, Mathf.Min(0.75f, depth / 50));
        }
    }

    void Update() {
        // Once the Aquarius time passes, a fake tower becomes real for good; isFake is never
        // set back here.
        isFake = isFake && ZodiacPanel.zodiacTimes[Zodiac.Aquarius] > Main.gameTime;
        if (!isFake) {
            ChooseTarget();
            // White towers roll for a special volley with chance refraction. The reload is 2
            // seconds divided by repetition, so repetition 2 fires once a second.
            if (Main.gameTime >= nextShotTime) { isSpecial = currentHue == Hue.White && Random.value < Upgrades.refraction; AddShots(); nextShotTime = Main.gameTime + baseReloadTime / Upgrades.repetition; }
        }
    }

    public void ChooseTarget(){
        // Enemies are taken in list order until the cap, so the first ones in range are chosen.
        // isSpecial from the last volley affects the cap.
        targets.Clear();
        if (Main.isAlive) {
            var enemy = Enemies.enemies.First;
            // Gemini lets a tower target up to 1000 enemies; otherwise only
            // yellow or special towers take more than one.
            float total = ZodiacPanel.zodiacTimes[Zodiac.Gemini] > Main.gameTime ? 1000 : (!isSpecial && currentHue != Hue.Yellow ? 1 : Upgrades.duplication);
            while (enemy != null && targets.Count < total) {
                if (CheckRange(enemy.Value)) { targets.AddLast(enemy.Value); }
                enemy = enemy.Next;
            }
        }
        if (targets.Count > 0) {
            Vector2 c = targets.First.Value.v2pos;
            // Faces the first target at the tower's own depth with +z as up, then applies a fixed
            // turn on top.
            transform.LookAt(new Vector3(c.x, c.y, transform.localPosition.z), new Vector3(0, 0, 1));
            transform.Rotate(new Vector3(-90, 0, 180));
        }
    }

    /// <summary>
    /// Sagittarius removes range and line-of-sight checks.
    /// </summary>
    bool CheckRange(Enemy enemy) { return enemy.isAlive && enemy.gameObject.activeSelf && transform.localPosition != enemy.transform.localPosition && ((ZodiacPanel.zodiacTimes[Zodiac.Sagittarius] > Main.gameTime) ? true : Vector2.Distance(v2pos, enemy.v2pos) <= baseRange * Upgrades.expansion && StarPath.HasLOS(v2pos, enemy.v2pos)); }
    /// <summary>
    /// Each target gets its own shot, with the hue argument White, so only the tower's isSpecial
    /// roll can make it special.
    /// </summary>
    void AddShots() { foreach (var enemy in targets) { AddShot(enemy, Hue.White); } }

    public void AddShot(Enemy target, Hue hue = Hue.White) {
        GameObject shot = (GameObject)Instantiate(Resources.Load("Shot"));
        shot.name = "Shot";
        shot.transform.parent = Main.shots.transform;
        shot.transform.localPosition = transform.localPosition;
        Shot script = shot.AddComponent<Shot>();
        // A shot always takes the tower's hue; the hue argument matters only as Hue.Special, which
        // forces the special flag.
        script.hue = currentHue;
        script.baseColor = Hues.GetSolid(script.hue);
        script.lastMove = Main.gameTime;
        script.turret = this;
        script.isSpecial = hue != Hue.Special ? isSpecial : true;
        target.AddShot(script);
    }

    /// <summary>
    /// The Lerp factor is timeChange * power / (2 * distance)^2, so the pull is stronger up close.
    /// At distance 0.5 the factor is timeChange * power, and at 1 it is a quarter of that; Lerp
    /// clamps it to 1.
    /// </summary>
    public void Pull(Vector2 x, float timeChange, int power) {
        var stretch = Vector2.Distance(x, v2pos) * 2;
        v2pos = Vector2.Lerp(v2pos, x, (timeChange * power) * 1 / stretch / stretch);
        // Once within 0.1 of x the tower is marked dead for good, and Turrets removes it on its
        // next pass.
        isAlive &= Vector2.Distance(v2pos, x) > 0.1f;
        transform.localPosition = new Vector3(v2pos.x, v2pos.y, transform.localPosition.z);
    }
}
