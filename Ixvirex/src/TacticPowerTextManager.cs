/*
 * Pools the Text objects used for power numbers. Obtain reuses a released Text or instantiates one
 * from the prefab under the container, then resets its font size to 20 and activates it. Release
 * deactivates it, parks it at (-1000, 0) and queues it for reuse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Tactics/Perform/TacticPowerTextManager")]
public class TacticPowerTextManager : MonoBehaviour
{
    private static readonly Vector2 ORIGIN_POS = new Vector2(-1000, 0);

    [SerializeField]
    private GameObject m_PowerTextPrefab;

    [SerializeField]
    private RectTransform m_ContainerRTs;

    private const int DEFAULT_FONT_SIZE = 20;

    private Queue<Text> mQueue = new Queue<Text>();

    private bool HasSurplus { get { return mQueue.Count > 0; } }
    public Text Obtain()
    {
        Text text = HasSurplus ? mQueue.Dequeue() : CreateText();
        // Resets the size on every obtain, so a size change made during earlier use does not carry
        // over.
        text.fontSize = DEFAULT_FONT_SIZE;
        text.gameObject.SetActive(true);
        return text;
    }

    private Text CreateText()
    {
        GameObject go = Instantiate(m_PowerTextPrefab) as GameObject;
        GameObjectTools.AddChild(m_ContainerRTs, go.transform, true, true);
        return go.GetComponent<Text>();
    }

    public void Release(Text text)
    {
        text.gameObject.SetActive(false);
        text.rectTransform.anchoredPosition = ORIGIN_POS;
        mQueue.Enqueue(text);
    }
}
