/*
 * Keeps the modal UI alive across scene loads and exposes its loading panel.
 */
using UnityEngine;

[AddComponentMenu("Tactics/Modal/ModalUI")]
public class ModalUI : MonoBehaviour
{
    public LoadingPanel LoadingPanel { get { return m_LoadingPanel; } }

    [SerializeField]
    private LoadingPanel m_LoadingPanel;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
