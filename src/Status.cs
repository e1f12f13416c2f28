/*
 * Fills the HUD texts, button tints and visibility from the game's static state each time
 * SetMessages is called. UI objects are found by name once and cached in a static dictionary, and
 * every text item has a twin with a BG suffix that gets the same string. Prep must run before
 * SetMessages, because it creates the cache.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Status : MonoBehaviour {
    /// <summary>
    /// Lookups are cached by name, null results included. GameObject.Find skips inactive objects,
    /// so each item must be active the first time it is requested.
    /// </summary>
    static Dictionary<string, GameObject> items;

    public void Prep(){
        items = new Dictionary<string, GameObject>();
        SetMessages();
    }

    void AddItem(string itemName){
        if (!items.ContainsKey(itemName)) {
            var item = GameObject.Find(itemName);
            items.Add(itemName, item);
        }
    }

    public void SetMessages() {
        // Upgrade strings are split on ';': fields 0 and 1 are the first upgrade's name and facts,
        // and fields 2 and 3 are the second's.
        var upgls = Upgrades.GetStrings().Split(';');
        // The shown depth is offset by 2 to match the goal count: depth 0 gives (-2) / 50 = 0
        // (truncated toward zero) plus 2, so 2, and depth 102 gives 4.
        SetMessage("Depth", "Depth " + ((StarPath.depth - 2) / StarPath.goalD + 2).ToString() + "/" + (Main.moneyGoal + 2).ToString());
        SetMessage("Max", "Budget :" + Main.moneyMax.ToString());
        SetMessage("TurretText", "- Towers : " + Turrets.turrets.Count.ToString() + (Upgrades.conservation < 1 ? "(" + Mathf.FloorToInt(Turrets.turrets.Count * Upgrades.conservation) + ")" : ""));
        // The coin cap is moneyMax less the towers' conservation share: a budget of 10 with 4
        // towers and conservation 0.5 gives a cap of 8.
        SetMessage("Coins", "= Coins : " + Main.money.ToString() + " / " + (Main.moneyMax - Mathf.FloorToInt(Turrets.turrets.Count * Upgrades.conservation)).ToString());
        if (Main.money >= Main.moneyMax - Mathf.FloorToInt(Turrets.turrets.Count * Upgrades.conservation)) { Tutorial.RunTutorial(6); }
        // A button looks affordable only when its cost fits within both the coins held and the
        // budget.
        SetColor("Upgrade1", Upgrades.Upgrade1Cost <= Mathf.Min(Main.money, Main.moneyMax));
        SetMessage("Upgrade1Text", upgls[0] + "\n" + "cost: " + Upgrades.Upgrade1Cost + "/" + Upgrades.Upgrade1Cost);
        SetMessage("Upgrade1Facts", "(All Colors)\n" + upgls[1]);
        SetColor("Upgrade2", Upgrades.Upgrade2Cost <= Mathf.Min(Main.money, Main.moneyMax));
        SetMessage("Upgrade2Text", upgls[2] + "\n" + "cost: " + Upgrades.Upgrade2Cost + "/" + Upgrades.Upgrade2Cost);
        SetMessage("Upgrade2Facts", "(" + Main.pointer.currentHue.ToString() + " Only)\n" + upgls[3]);
        // The second upgrade applies to the pointer's hue; for White it stays hidden until all
        // eight colors are unlocked.
        Show("Upgrade2", (Main.pointer.currentHue != Hue.White || Upgrades.ColorsUnlocked > 7));
        Show("Upgrade2Facts", (Main.pointer.currentHue != Hue.White || Upgrades.ColorsUnlocked > 7));
        Show("Upgrade2FactsBG", (Main.pointer.currentHue != Hue.White || Upgrades.ColorsUnlocked > 7));
        SetColor("Unlock", Upgrades.ColorUnlockCost <= Mathf.Min(Main.money, Main.moneyMax));
        if (Upgrades.ColorsUnlocked < 8) {
            // The unlock panel previews the next hue, indexed by the count already unlocked, and
            // is shown only while fewer than eight are unlocked.
            upgls = Upgrades.GetStrings((Hue)Upgrades.ColorsUnlocked).Split(';');
            SetMessage("UnlockText", "Unlock " + Hues.HueName(Upgrades.ColorsUnlocked) + "\n" + "cost: " + Upgrades.ColorUnlockCost.ToString() + "/" + Upgrades.ColorUnlockCost.ToString());
            SetMessage("UnlockFacts", "+ " + upgls[0] + "\n" + "+ " + upgls[2]);
        }
        Show("Unlock", (Upgrades.ColorsUnlocked < 8));
        Show("UnlockFacts", (Upgrades.ColorsUnlocked < 8));
        Show("UnlockFactsBG", (Upgrades.ColorsUnlocked < 8));
        SetColor("Clear", true);
        Show("Clear", (Turrets.turrets.Count > 0));
    }

    void SetMessage(string itemName, string message){
        AddItem(itemName);
        // Both the item and its BG twin must exist and carry a Text component.
        items[itemName].GetComponent<Text>().text = message;
        AddItem(itemName + "BG");
        items[itemName + "BG"].GetComponent<Text>().text = message;
    }

    void SetColor(string itemName, bool isColor){
        AddItem(itemName);
        Image button = items[itemName].GetComponent<Image>();
        button.fillCenter = isColor;
        // Affordable buttons are filled and tinted a translucent blue; the others are opaque gray
        // with the center fill turned off.
        button.color = (isColor ? new Color32(32, 0, 255, 128) : new Color32(128, 128, 128, 255));
    }

    void Show(string itemName, bool show) {
        AddItem(itemName);
        items[itemName].SetActive(show);
    }
}
