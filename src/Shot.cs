/*
 * Unity component holding public per-shot data fields, with no methods; isAlive starts true.
 */
using UnityEngine;

public class Shot : MonoBehaviour
{
    public Hue hue;
    public Color baseColor;
    public float lastMove;
    public int hits;
    public bool isRedir;
    public bool isDown;
    public Turret turret;
    public bool isSpecial;
    public bool isAlive = true;
}
