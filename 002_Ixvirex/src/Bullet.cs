using UnityEngine;

public class Bullet : MonoBehaviour {}
