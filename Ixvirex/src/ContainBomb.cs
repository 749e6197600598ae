/*
 * Inherits all of Electromagnetic's behaviour; only the type itself differs.
 */
using UnityEngine;

public class ContainBomb : Electromagnetic {
}
