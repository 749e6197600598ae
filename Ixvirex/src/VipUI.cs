/*
 * Shows a lobby VIP panel that counts down to the session's VIP expiry. Open loads the prefab into
 * the given panel on first use, stores the caller's close action for the close button, and returns
 * OnBackClick so the caller can hide the panel on back.
 */
using UnityEngine;
using System;

public class VipUI : MonoSingleton<VipUI>, IPopBackClickHandler
{
    private const string PREFAB = "Prefab/Lobby/VipUI";
    public dfControl Control;
    public CountdownLabel CountdownTimer;
    public dfButton CloseBtn;

    private Action mExternalClose;

    public static Func<bool> Open(dfPanel panel, Action close)
    {
        if (MonoSingleton<VipUI>.Instance == null)
        {
            panel.AddPrefab(Resources.Load(PREFAB) as GameObject);
        }
        // Each Open call replaces the stored close action.
        MonoSingleton<VipUI>.Instance.mExternalClose = close;
        MonoSingleton<VipUI>.Instance.Show(true);
        return MonoSingleton<VipUI>.Instance.OnBackClick;
    }

    private void Start()
    {
        CloseBtn.Click += (c, arg) =>
        {
            mExternalClose();
        };
    }

    private void Show(bool s)
    {
        Control.IsVisible = s;
        if (s)
        {
            PopManager2.Register(Control, this);
            // VipExpire is converted to local time before the countdown starts.
            CountdownTimer.Countdown(Ixvirex.Utility.GetDateTime(Client.Instance.SessionInfo.VipExpire).ToLocalTime(), null);
        }
        else
        {
            PopManager2.Remove(this);
            CountdownTimer.IsVisible = false;
        }
    }

    public bool OnBackClick()
    {
        Show(false);
        return true;
    }
}
