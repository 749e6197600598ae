/*
 * Builds a ring of LightNumber light sprites centred on the panel, each rotated by an equal step;
 * the default of 60 gives 6 degrees per light.
 */
using UnityEngine;

[NullCheckable]
public class NewMark : MonoBehaviour
{
	[SerializeField] dfPanel m_LightPanel;
	[SerializeField] GameObject m_LightPrefab;

	public int LightNumber = 60;

	void Start()
	{
		float angle = 360f / LightNumber;
		for (int i = 0; i < LightNumber; i++)
		{
			dfSprite light = m_LightPanel.AddPrefab(m_LightPrefab) as dfSprite;
			light.transform.rotation = Quaternion.AngleAxis(i * angle, Vector3.forward);
			light.SetRelativePosition(m_LightPanel.Size.x / 2f,  m_LightPanel.Size.y / 2f);
		}
	}

	void OnDestroy()
	{
		foreach (dfControl control in m_LightPanel.Controls)
		{
			dfSprite sprite = control as dfSprite;
			Destroy(sprite.gameObject);
		}
	}
}
