// Replacement for FXMaker: NcAttachPrefab, a pooled effect component (the pool enables and disables it; nothing is drawn).
using UnityEngine;

public class NcAttachPrefab : MonoBehaviour
{
}
