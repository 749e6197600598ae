/*
 * Bit flags for AI states, so several can combine with OR.
 */
using System;

[Flags]
public enum AIBehaviour
{
    None = 0,
    Idle = 1 << 0,
    Move = 1 << 1,
    StandingAttack = 1 << 2,
    MoveAttack = 1 << 3,
    Cover = 1 << 4,
    Die = 1 << 5
}
