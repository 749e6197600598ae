/*
 * Digit pad for entering a friend room ID. Each number button writes its text into the next label,
 * and once every label is filled the digit buttons lock and Join is enabled. Join joins the label
 * texts, sends a friend_room_join socket command and keeps Join disabled until Client reports a
 * result. Success hides the pad; an error re-enables Join, reports the message and shows the error
 * hints. Clear resets the labels, hints and position.
 */
using UnityEngine;
using System.Collections.Generic;
using Ixvirex.Networking;

namespace Ixvirex.Tank.UI.FriendRoom
{
	[NullCheckable]
	public class NumberPad : MonoBehaviour
	{
		
	    public dfControl Container;
	    public Lobby2TweenPosition Tween;
	    public List<dfButton> NumberBtns;
	    public List<dfLabel> NumberLabels;
	    public List<dfControl> ErrorHints;
	    public dfButton ClearBtn;
	    public dfButton JoinBtn;
	    
	    private int mIndex;
	    private bool mIsNetworkRunning;
	    /// <summary>
	    /// The setter keeps JoinBtn disabled while a request is pending and enables it when
	    /// cleared.
	    /// </summary>
	    public bool IsNetworkRunning
	    {
	        get
	        {
	            return mIsNetworkRunning;
	        }
	        set
	        {
	            mIsNetworkRunning = value;
	            JoinBtn.IsEnabled = !value;
	        }
	    }
	    
	    void Start()
	    {
	        // Hides the pad when focus moves to another control, except the parent FriendRoom's
	        // join button. Losing focus to nothing, or having no FriendRoom parent, leaves it
	        // open.
	        Container.LeaveFocus += (df, e) => {
	            var friendRoom = GetComponentInParent<FriendRoom>();
	            if (friendRoom != null && e.GotFocus != friendRoom.JoinBtn && e.GotFocus != null)
	                Tween.Hide(false);
	        };
	        NumberBtns.ForEach(b => {
	            b.Click += NumberBtns_Click;
	        });
	        ClearBtn.Click += ClearBtn_Click;
	        JoinBtn.Click += JoinBtn_Click;
	        
	        Client.Instance.OnFriendRoomJoin += Instance_OnFriendRoomJoin;
	    }
	    
	    void OnDestroy()
	    {
	        Client.Instance.OnFriendRoomJoin -= Instance_OnFriendRoomJoin;
	    }
	    
	    public void Open()
	    {
	        Tween.Show(false);
	        mIndex = 0;
	        // A null control reuses the clear logic without the click sound.
	        ClearBtn_Click(null, null);
	        Container.Focus();
	    }
	    
	    /// <summary>
	    /// Any return code other than the two handled ones changes nothing, so Join stays disabled.
	    /// </summary>
	    void Instance_OnFriendRoomJoin (int returnCode, string roomId, string errMsg)
	    {
	        if (returnCode == (int)Client.OnRequestJoinFriendRoomCode.JOIN_FRIEND_ROOM_OK)
	        {
	            JoinBtn.IsEnabled = true;
	            IsNetworkRunning = false;
	            Tween.Hide(false);
	        }
	        else if (returnCode == (int)Client.OnRequestJoinFriendRoomCode.ERROR)
	        {
	            JoinBtn.IsEnabled = true;
	            IsNetworkRunning = false;
	            // The hints are shown after the error is reported and stay visible until the next
	            // clear.
	            LobbyAlert.AddSocketError(errMsg);
	            ErrorHints.ForEach(e => {
	                e.IsVisible = true;
	            });
	        }
	    }
	    
	    void NumberBtns_Click (dfControl control, dfMouseEventArgs mouseEvent)
	    {
	        SoundMgr.ClickSound();
	        // Writes first, then advances. With four labels, the fourth click brings mIndex to 4
	        // and the digits lock, so the index never passes the last label.
	        NumberLabels[mIndex++].Text = (control as dfButton).Text;
	        if (mIndex == NumberLabels.Count)
	        {
	            NumberBtns.ForEach(b => { b.IsEnabled = false; });
	            JoinBtn.IsEnabled = true;
	        }
	    }
	    
	    void ClearBtn_Click (dfControl control, dfMouseEventArgs mouseEvent)
	    {
	        if (control != null)
	            SoundMgr.ClickSound();
	        ErrorHints.ForEach(e => {
	            e.IsVisible = false;
	        });
	        NumberBtns.ForEach(b => { b.IsEnabled = true; });
	        NumberLabels.ForEach(l => { l.Text = string.Empty; });
	        mIndex = 0;
	        // Join stays disabled until every label is filled again.
	        JoinBtn.IsEnabled = false;
	    }
	    
	    void JoinBtn_Click (dfControl control, dfMouseEventArgs mouseEvent)
	    {
	        SoundMgr.ClickSound();
	        // The guard ensures every label holds a digit before sending.
	        if (NumberLabels.TrueForAll(l => l.Text != string.Empty))
	        {
	            JoinBtn.IsEnabled = false;
	            IsNetworkRunning = true;
	            // Example: labels "1", "2", "3", "4" give "1234", sent as friend_room_join
	            // ["1234"].
	            var roomID = string.Join("", NumberLabels.ConvertAll(l => l.Text).ToArray());
	            NetworkManager.Instance.WriteSocket(string.Format("friend_room_join [\"{0}\"]", roomID));
	        }
	    }
	}
}
