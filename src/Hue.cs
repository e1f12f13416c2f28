/*
 * Colour values, with White first, so an unassigned Hue reads as White.
 */
using UnityEngine;

public enum Hue {White, Red, Orange, Yellow, Green, Blue, Purple, Black, Special};
