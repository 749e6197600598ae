/*
 * Forwards Unity collision and trigger entries to the single OnCollision event, passing the other
 * GameObject. Nothing is raised when there are no subscribers.
 */
using System;
using UnityEngine;

public class CollisionBehaviour : MonoBehaviour {
    public event Action<GameObject> OnCollision = null;

    #region MonoBehaviour

    private void OnCollisionEnter(Collision collision) {
        if (OnCollision != null) {
            OnCollision(collision.gameObject);
        }
    }

    private void OnTriggerEnter(Collider other) {
        if (OnCollision != null) {
            OnCollision(other.gameObject);
        }
    }

    #endregion
}
