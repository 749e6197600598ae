/*
 * Drives the profile creation form. Labels get localized text, the name field is filled from a
 * queue of server-supplied random names, and Save sends the name and gender code to the server.
 * mSocket marks a request in flight: both buttons ignore clicks until the matching Client callback
 * clears it. Start subscribes to the Client events and OnDestroy unsubscribes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CreateProfileUI : MonoBehaviour
{
	public UILabel TitleProfilePicture;
	public UICheckbox MaleCheck;
	public UICheckbox FemaleCheck;
	public UILabel TitleNickName;
	public UIInput UserNameInput;
	public GameObject RandomBtn;
	public UILabel RandomBtnLabel;
	public UILabel ErrorMsg;
	public GameObject SaveBtn;
	public UILabel SaveBtnLabel;

	public Action OnProfileCreated;
	/// <summary>
	/// Names received from the server but not shown yet; each Random click takes the next one
	/// before asking for more.
	/// </summary>
	List<string> mRandomNames;
	/// <summary>
	/// True while a random_name or new_role request is awaiting its reply.
	/// </summary>
	bool mSocket;

	void Start ()
	{
		mRandomNames = new List<string> ();

		//與多語系同步
		TitleProfilePicture.text = Get ("profile_picture");
		TitleNickName.text = Get ("profile_nickname");
		RandomBtnLabel.text = Get ("profile_random");
		SaveBtnLabel.text = Get ("profile_save");

		//Events
		UIEventListener.Get (RandomBtn).onClick += RandomNameHandler;
		UIEventListener.Get (SaveBtn).onClick += SaveClickHandler;
		Client.Instance.OnRandomName += Socket_RandomNameHandler;
		Client.Instance.OnNewRole += Socket_NewRoleHandler;

		//輸入框預設值
		SetUserNameDefaultString ();

		//取得用戶名
		RandomNameHandler (null);
	}

	void OnDestroy ()
	{
		Client.Instance.OnRandomName -= Socket_RandomNameHandler;
		Client.Instance.OnNewRole -= Socket_NewRoleHandler;
	}

	void Socket_RandomNameHandler (string[] names)
	{
		// The first received name is shown and the rest are queued for later Random clicks.
		mRandomNames.AddRange (names);
		UserNameInput.text = mRandomNames [0];
		mRandomNames.RemoveAt (0);
		mSocket = false;
	}

	/// <summary>
	/// success means the role was created; otherwise errMsg is a localization key for the error.
	/// </summary>
	void Socket_NewRoleHandler (bool success, string name, string country, string errMsg)
	{
		if (success)
		{
			//完成選角
			if (OnProfileCreated != null)
				OnProfileCreated ();
		}else
		{
			if (!string.IsNullOrEmpty(errMsg))
				ErrorMsg.text = Get(errMsg);
		}
		// Cleared on both outcomes so the user can retry after an error.
		mSocket = false;
	}

	void RandomNameHandler (GameObject go)
	{
		if (mSocket)
			return;
		if (mRandomNames.Count != 0)
		{
			UserNameInput.text = mRandomNames [0];
			mRandomNames.RemoveAt (0);
		} else
		{
			// Set before sending so repeated clicks during the round trip do nothing.
			mSocket = true;
			Ixvirex.Networking.NetworkManager.Instance.WriteSocket ("random_name");
		}
	}

	void SaveClickHandler (GameObject go)
	{
		if (mSocket)
			return;
		// A gender must be chosen before saving.
		if (!MaleCheck.isChecked && !FemaleCheck.isChecked)
		{
			ErrorMsg.text = Get("10037");
			return;
		}
		mSocket = true;
		// The gender code is 1 for male and 2 for female, and male wins if both are checked; 0
		// cannot be sent because of the check above.
		Ixvirex.Networking.NetworkManager.Instance.WriteSocket (Socket.CombineString ("new_role", UserNameInput.text, (MaleCheck.isChecked ? 1 : FemaleCheck.isChecked ? 2 : 0).ToString ()));
	}

	string Get (string k)
	{
		return Localization2.instance.Get (k);
	}

	void SetUserNameDefaultString ()
	{
		UIInput input = UserNameInput;
		string defaultText = Get ("dlg0022");
		// Setting the label as well as defaultText makes the hint show right away.
		UserNameInput.label.text = defaultText;
		UserNameInput.defaultText = defaultText;
		input.defaultText = defaultText;
	}
}
