/*
 * Holds a scene object reference that is reached through the MonoSingleton base.
 */
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
	public class Reborn : MonoSingleton<Reborn> 
	{
		public GameObject RebornGO;
	}
}
