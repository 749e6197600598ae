/*
 * Describes one opponent entry built from a server dictionary. Parse turns a list into entries and
 * drops elements that are not dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.V3
{
	public class LootGameEnemy
	{
		public LootGameEnemy(Dictionary<string, object> dic)
		{
			MUID							= Utility.GetStringValue( dic, "muid", string.Empty);
			List<object> tagName			= Utility.GetListValue( dic, "name", null);
			// "name" is a pair: tag at index 0, display name at index 1.
			Tag								= Utility.GetStringValue( tagName, 0, null);
			Name							= Utility.GetStringValue( tagName, 1, string.Empty);
			Tank							= Utility.GetStringValue( dic, "tank", string.Empty);
			SupportTank						= Utility.GetStringValue( dic, "sup_tank", string.Empty);
			Score							= Utility.GetIntValue( dic, "score", 0);
		}

		public string	MUID { get; private set; }
		public string	Tag { get; private set; }
		public string	Name { get; private set; }
		public string	NameWithTag
		{
			get
			{
				if (string.IsNullOrEmpty(Tag))
					return Name;
				// For example, tag "X1" and name "Pilot" give "[X1]Pilot".
				return string.Format("[{0}]{1}", Tag, Name);
			}
		}
		public string	Tank { get; private set; }
		public string	SupportTank { get; private set; }
		public int		Score { get; private set; }

		/// <summary>
		/// Keeps server order and does no sorting.
		/// </summary>
		public static List<LootGameEnemy> Parse(List<object> list)
		{
			List<LootGameEnemy> outList		= new List<LootGameEnemy>();
			foreach (object o in list)
			{
				Dictionary<string, object> d = o as Dictionary<string, object>;
				if (d != null)
					outList.Add(new LootGameEnemy(d));
			}
			return outList;
		}
	}
}
