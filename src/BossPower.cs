/*
 * Boss power kinds, with None first, so default(BossPower) is None.
 */
using UnityEngine;

public enum BossPower {None, Gravity, Pulse, Binary};
