/*
 * Holds serialized references to a send button object and an input field object, plus a private
 * InputField field.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public sealed class DebugCommand
{
    #region Variable

    [SerializeField]
    private GameObject m_SendButtonObject;

    [SerializeField]
    private GameObject m_InputFieldObject;

    private InputField mInputField;

    #endregion Variable

    #region Method
    #endregion Method
}
