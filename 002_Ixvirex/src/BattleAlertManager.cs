using UnityEngine;

public class BattleAlertManager : MonoBehaviour {}
