using UnityEngine;

public class U_KillerMessage : UGUIContainer {}
