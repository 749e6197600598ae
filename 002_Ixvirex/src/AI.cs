using System.Collections.Generic;
using UnityEngine;

public class AI : MonoBehaviour
{
    public virtual float NextToDistance { get { return 0f; } }

    protected virtual void Awake() { }
    protected virtual void OnDestroy() { }
    protected virtual void UpdateBehaviour() { }
    protected virtual void Accatk() { }
    protected virtual void Move() { }
    protected virtual void Die() { }
}
