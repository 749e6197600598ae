/*
 * Additively loads the scene named by Level on Awake, skipping null or empty names.
 */
using UnityEngine;

public class LoadLevelAdditive : MonoBehaviour {
    public string Level = "Lobby2";
    void Awake () {
        if (!string.IsNullOrEmpty(Level)) {
            Application.LoadLevelAdditive (Level);
        }
    }
}
