/*
 * Instantiates the launcher prefab from Resources and exposes its ApkDownloadUI, so callers pass
 * the verification result in through ShowApkDownloadUI.
 */
using UnityEngine;

[AddComponentMenu("Apk Verify/LanucherUIManager")]
public class LanucherUIManager : MonoBehaviour {
    const string LAUNCHER_PREFAB_PATH = "Prefab/UI/LanucherUIManager";

    [SerializeField]
    private ApkDownloadUI m_ApkDownloadUI;

    public static LanucherUIManager CreateApkDownloadUI()
    {
        GameObject loadGo = Instantiate(Resources.Load<GameObject>(LAUNCHER_PREFAB_PATH)) as GameObject;
        // GetComponentInChildren searches the clone's root object as well as its children.
        return loadGo.GetComponentInChildren<LanucherUIManager>();
    }

    public void ShowApkDownloadUI(VersionVerify.VerifyInfo validInfo)
    {
        m_ApkDownloadUI.Show(validInfo);
    }
}
