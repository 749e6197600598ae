/*
 * Describes one reward tier read from a list: a title at index 0, gift box ids at index 1, and an
 * optional glory point at index 2.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
	public class LootGameGiftData
	{
		public LootGameGiftData(List<object> list)
		{
			Title							= Utility.GetStringValue( list, 0, string.Empty);
			GiftBoxIds						= Utility.GetListValue( list , 1, null).ConvertAll<string>( (object o) => { return Utility.ConvertToString(o, string.Empty);});
			// Without a third element, GloryPoint stays 0.
			if(list.Count > 2)
				GloryPoint					= Utility.GetIntValue( list, 2, 0);
		}
		
		public string				Title{ get; set;}
		public List<string>			GiftBoxIds { get; private set; }
		public int					GloryPoint;

	}
}
