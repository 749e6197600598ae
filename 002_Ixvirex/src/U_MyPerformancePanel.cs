using UnityEngine;

public class U_MyPerformancePanel : UGUIContainer {}
