/*
 * Holds one announcement, built either from the server's nested array or from a title and content
 * given directly, with ForceShow deciding whether it pops up unasked.
 */
using UnityEngine;
using System;
using Ixvirex;

public class AnnounceVO
{
	public bool Initiative;
	public bool IsNew;
	public string ID;
	public string Title;
	public string Content;
	public DateTime Time;
	public AnnounceType Type;
	public string ButtonLabel;
	public string LinkURL;
	
	/// <summary>
	/// json[0] holds title, content and ID at indexes 1 to 3; json[1] to json[3] hold type, link
	/// and button label, and json[5] the initiative flag, so json needs at least six elements.
	/// </summary>
	public AnnounceVO(object[] json)
	{
		var data = json[0] as object[];
		Title = Utility.ConvertToString(data[1], string.Empty);
		Content = Utility.ConvertToString(data[2], string.Empty);
		ID = Utility.ConvertToString(data[3], string.Empty);
		
		Type = (AnnounceType)Utility.ConvertToInt32(json[1], 0);
		LinkURL = Utility.ConvertToString(json[2], string.Empty);
		ButtonLabel = Utility.ConvertToString(json[3], string.Empty);
		
		Initiative = (Utility.ConvertToInt32(json[5], 0) == 1);
		// New only if this account has no recorded read of this ID.
		IsNew = (Announce.GetReadRecord(ID) == 0);
	}
	
	public AnnounceVO(string title, string content)
	{
		this.Title = title;
		this.Content = content;
		// Every locally built announcement shares ID "0".
		ID = "0";
		Type = AnnounceType.None;
		LinkURL = string.Empty;
		ButtonLabel = string.Empty;
		
		Initiative = true;
		IsNew = true;
	}
	
	public bool ForceShow
	{
		get {
			// True only when the server flag was 1 and the announcement is still unread.
			return (Initiative && IsNew);
		}
	}
	
	public override string ToString ()
	{
		return string.Format ("[Announce] ID: {0}, Title: {1}, 主動型: {2}, 新訊息: {3}, 強迫顯示: {4} Type:{5}", ID, Title, Initiative, IsNew, ForceShow,Type);
	}
}
