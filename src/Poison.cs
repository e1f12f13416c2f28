/*
 * Pairs a Hue with an end time, with no behaviour.
 */
using UnityEngine;

public class Poison
{
    public Hue hue;
    public float endTime;
}
