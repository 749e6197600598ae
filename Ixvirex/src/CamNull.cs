/*
 * Stands in for a camera controller by doing nothing on every call.
 */
using UnityEngine;

public class CamNull : ICamBase
{
	public CamNull() { }

	public void Initialize(Camera cam)
	{
	}

	public void SetEnable() { }
	public void SetDisable() { }
}
