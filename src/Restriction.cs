/*
 * Holds a box GameObject with its Hue, and has no behaviour.
 */
using UnityEngine;

public class Restriction {
    public GameObject box;
    public Hue hue;
}
