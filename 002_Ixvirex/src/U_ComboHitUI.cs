using UnityEngine;

public class U_ComboHitUI : UGUISingleton<U_ComboHitUI> {}
