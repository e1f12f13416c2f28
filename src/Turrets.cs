/*
 * Keeps the static list of placed towers and handles placing, removing and per-frame upkeep. A
 * paid placement onto an existing tower within 0.35 removes that tower instead of adding one, and
 * each paid placement costs one coin. Dead towers are only flagged while the list is being walked;
 * RemoveTurrets later unlinks and destroys them and refreshes the status panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class Turrets : MonoBehaviour {
    public static LinkedList<Turret> turrets = new LinkedList<Turret>();

    public void AddTurret() { AddTurret(Main.pointer.v2pos, Main.pointer.currentHue); }

    public static bool IfTurretRemove(){
        // Only the first tower within 0.35 of the pointer is removed. Returning right after
        // RemoveTurrets matters, because that call changes the list being walked.
        foreach (var turret in turrets) {
            if (Vector2.Distance(Main.pointer.v2pos, turret.v2pos) < 0.35f) {
                // Removing a fake tower during Aquarius grants a full upgrade.
                if (turret.isFake && ZodiacPanel.zodiacTimes[Zodiac.Aquarius] > Main.gameTime) { Upgrades.FullUpgrade(); }
                turret.isAlive = false;
                RemoveTurrets(true);
                Main.status.SetMessages();
                return true;
            }
        }
        return false;
    }

    public void AddTurret(Vector2 v2pos, Hue hue, string name = null, bool isFree = false, int zNumber = -1){
        bool add = true;
        foreach (var turret in turrets) {
            // A placement on an existing tower removes it, though a free placement still goes on
            // to add a new one. The loop breaks because the list was just changed.
            if (Vector2.Distance(v2pos, turret.v2pos) < 0.35f) {
                // The fake-tower refund applies here too, but not to free placements.
                if (turret.isFake && !isFree && ZodiacPanel.zodiacTimes[Zodiac.Aquarius] > Main.gameTime) { Upgrades.FullUpgrade(); }
                add = false;
                turret.isAlive = false;
                RemoveTurrets(true);
                Main.status.SetMessages();
                break;
            }
        }
        if (isFree || add) {
            // A paid tower needs at least one coin; otherwise the shield sound plays and nothing
            // is added.
            if (isFree || Main.money > 0) {
                Tutorial.RunTutorial(3);
                GameObject turret = (GameObject)Instantiate(Resources.Load("Turret"));
                turret.name = "Turret" + name;
                turret.transform.parent = transform;
                // New towers start at the pointer's depth, whatever v2pos is given.
                turret.transform.localPosition = new Vector3(v2pos.x, v2pos.y, Main.pointer.transform.localPosition.z);
                Turret script = turret.AddComponent<Turret>();
                script.zodiacNumber = zNumber;
                script.Prep(hue);
                script.Render();
                turrets.AddLast(script);
                if (!isFree) { Main.money--; }
                Main.status.SetMessages();
            } else { Main.arrowHitShield.Play(); }
        }
    }

    public void Render(){
        foreach (Turret turret in turrets) {
            turret.Render();
            // Zodiac-bound towers expire once their zodiac time has passed; they are only flagged
            // here because the list is being walked.
            if (turret.zodiacNumber > -1 && ZodiacPanel.zodiacTimes[turret.zodiacNumber] < Main.gameTime) { turret.isAlive = false; }
        }

        RemoveTurrets();
    }

    /// <summary>
    /// Saves the next node before unlinking the current one, so the walk continues past each
    /// removal. Each removal destroys the object and refreshes the status panel.
    /// </summary>
    private static void RemoveTurrets(bool isWithEffect = true) {
        var node = turrets.First;
        while (node != null) {
            var oldNode = node;
            node = node.Next;
            if (!oldNode.Value.isAlive) {
                // Any removal ends the Aquarius timer, which ends fake-tower status in
                // Turret.Update.
                ZodiacPanel.zodiacTimes[Zodiac.Aquarius] = Main.gameTime;
                if (isWithEffect) { Effects.AddRing(oldNode.Value.transform.localPosition, false); }
                oldNode.Value.transform.parent = null;
                Destroy(oldNode.Value.gameObject);
                oldNode.Value = null;
                turrets.Remove(oldNode);
                Main.status.SetMessages();
            }
        }
    }

    public static void RemoveAllTurrets(bool isWithEffect = true){
        // Flags every tower, then removes them all in one pass.
        foreach (Turret turret in turrets) { turret.isAlive = false; }
        RemoveTurrets(isWithEffect);
        Main.status.SetMessages();
    }

    /// <summary>
    /// Towers pulled within 0.1 are flagged dead but stay listed until the next Render or removal.
    /// </summary>
    public void Pull(Vector2 x, float timeChange, int power) { foreach (Turret turret in turrets) { turret.Pull(x, timeChange, power); } }
}
