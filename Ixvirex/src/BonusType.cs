/*
 * Declares BonusType as an enum with no members.
 */
using UnityEngine;

public enum BonusType {}
