using UnityEngine;

public class U_BuffIconMgr : UGUISingleton<U_BuffIconMgr> {}
