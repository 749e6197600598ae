/*
 * Builds one room member from a server key/value pair, where the key is the account id and the
 * value is a dictionary of fields read through typed helpers. Ownership is found by comparing that
 * id with the owner id passed in. If the value is not a dictionary, only Id, IsRoomOwner and Used
 * are set. A missing gun2 list becomes three empty strings, and each gun2 entry is converted to a
 * string with "0" as the fallback.
 */
using System.Collections.Generic;

namespace Ixvirex.Tank.UI.FriendRoom
{
	public class FriendRoomMemberData
	{
		public string Id { get; private set; }
		public bool IsRoomOwner { get; private set; }
		public string Flag { get; private set; }
		public int Level { get; private set; }
		public string TankId { get; private set; }
		public string Tag { get; private set; }
		public string NickName { get; private set; }
		public List<string> Gun2 { get; private set; }
		public int Team { get; private set; }
		public RoomType Type { get; set; }
		public bool Ready { get; private set; }
		/// <summary>
		/// Team 0 maps to 1, and any other team value maps to 0.
		/// </summary>
		public int AnotherTeam { get { return (this.Team == 0) ? 1 : 0; } }
		/// <summary>
		/// Scratch flag for FriendRoomMatch.Fill, false on construction, marking a member already
		/// placed in a slot.
		/// </summary>
		public bool Used { get; set; }

		public FriendRoomMemberData(
			KeyValuePair<string, object> pair,
			string roomOwner)
		{
			Id = pair.Key;
			IsRoomOwner = (Id == roomOwner);

			var data = pair.Value as Dictionary<string, object>;

			if (data != null)
			{
				Flag = data.GetStringValue("flag");
				Level = data.GetIntValue("lv");
				TankId = data.GetStringValue("tank_no");
				Tag = data.GetStringValue("legion_tag");
				NickName = data.GetStringValue("nick");

				var gun2 = data.GetListValue("designate_gun2_ids");

				if (gun2 != null)
				{
					Gun2 = gun2.ConvertAll(new System.Converter<object, string>(Gun2Converter));
				}
				else
				{
					Gun2 = new List<string>() { string.Empty, string.Empty, string.Empty };
				}

				Team = data.GetIntValue("team");
				Type = (RoomType)data.GetIntValue("open_room_type");
				Ready = (data.GetIntValue("ready") == 1);
			}

			Used = false;
		}

		static string Gun2Converter(object obj)
		{
			return Utility.ConvertToString(obj, "0");
		}

		public override string ToString()
		{
			return string.Format(
				"Id: {0}, Flag: {1}, lv: {2}, tank: {3}, name: {4}, gun2: {5}, team: {6}, ready: {7}, roomOwner: {8}",
				Id, Flag, Level, TankId, NickName, string.Join(",", Gun2.ToArray()), Team, Ready, IsRoomOwner);
		}
	}
}
