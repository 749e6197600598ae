/*
 * Sends an HTTP request through Unity's WWW class, running it as a coroutine on the supplied
 * MonoBehaviour. The caller fills parameters with SetParam, subscribes to the two events, then
 * calls Submit. CoSubmit builds either a GET query string or a POST form from mFormDict, waits for
 * the download, and raises exactly one of the events. It then clears both handlers and drops
 * mProcessing, so another coroutine looping in Wait can resume. Handlers therefore fire once per
 * submission and must be attached again before the next Submit.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System;

/// <summary>
/// Unity 发送网络请求类
/// HttpWebRequest类实现网络请求会导致Unity所有协同过程停止、回调不执行、实例方法不执行等原因，
/// 这里借用Unity自带的WWW类实现网络请求
/// </summary>
public class UnityHttpRequest
{
    public enum emHttpMethod
    {
        GET,
        POST
    }

    public MonoBehaviour Mono
    {
        get { return mMono; }
    }
    public WWW WWW { get; private set; }

    private MonoBehaviour mMono;
    private string mUrl;
    private emHttpMethod mMethod;
    private bool mProcessing;

    /// <summary>
    /// Holds the parameters shared by both methods; the same pairs become query arguments for GET
    /// or form fields for POST.
    /// </summary>
    public Dictionary<string, string> mFormDict = new Dictionary<string, string>();
    public UnityHttpRequest(MonoBehaviour mono, string url, emHttpMethod method = emHttpMethod.GET)
    {
        mMono = mono;
        mUrl = url;
        mMethod = method;
    }

    /// <summary>
    /// 设置请求参数
    /// </summary>
    public void SetParam(string key, string value)
    {
        // Pairs with an empty key or an empty value are dropped silently, so an empty value can
        // never be sent.
        if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
        {
            return;
        }

        // A repeated key replaces the earlier value instead of throwing as Dictionary.Add would.
        if (mFormDict.ContainsKey(key))
        {
            mFormDict[key] = value;
        }
        else
        {
            mFormDict.Add(key, value);
        }
    }

    /// <summary>
    /// 提交请求
    /// </summary>
    public void Submit()
    {
        // The flag is raised before the coroutine starts, so a Wait begun right after Submit does
        // not return early.
        mProcessing = true;
        mMono.StartCoroutine(CoSubmit());
    }
    /// <summary>
    /// If this is started directly instead of through Submit, mProcessing stays false while the
    /// request runs, and Wait returns at once.
    /// </summary>
    public IEnumerator CoSubmit()
    {
        switch (mMethod)
        {
            case emHttpMethod.GET:
                WWW = GetFormat(mUrl, mFormDict);
                break;
            case emHttpMethod.POST:
                WWW = PostFormat(mUrl, mFormDict);
                break;
        }

        // Yielding the WWW suspends the coroutine until the download finishes or fails.
        yield return WWW;

        if (string.IsNullOrEmpty(WWW.error))
        {
            NotifySuccess();
        }
        else
        {
            NotifyFail(WWW.error);
        }

        // Handlers are cleared only after notification, so a reused instance does not call old
        // subscribers again.
        RemoveEvents();
        mProcessing = false;
    }
    /// <summary>
    /// Polls once per frame and ends as soon as mProcessing is false, including when nothing was
    /// ever submitted.
    /// </summary>
    public IEnumerator Wait()
    {
        while (mProcessing)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 请求成功广播
    /// </summary>
    private void NotifySuccess()
    {
        if (Event_RequestSuccess != null)
        {
            Event_RequestSuccess.Invoke(WWW);
        }
    }
    /// <summary>
    /// 请求失败广播
    /// </summary>
    private void NotifyFail(string _errorMsg)
    {
        if (Event_RequestFail != null)
        {
            Event_RequestFail.Invoke(_errorMsg);
        }
    }
    /// <summary>
    /// 移除请求事件回调
    /// </summary>
    private void RemoveEvents()
    {
        Event_RequestSuccess = null;
        Event_RequestFail = null;
    }

    /// <summary>
    /// GET格式化
    /// </summary>
    /// <param name="_dataDict">dictionary类型的数据</param>
    private static WWW GetFormat(string _url, Dictionary<string, string> _dataDict)
    {
        StringBuilder uriBuilder = new StringBuilder(_url);
        if (uriBuilder.ToString().IndexOf("?") == -1)
        {
            uriBuilder.Append("?");
        }

        foreach (KeyValuePair<string, string> aPar in _dataDict)
        {
            // Only values are escaped; keys are appended as given.
            uriBuilder.AppendFormat("{0}={1}&", aPar.Key, WWW.EscapeURL(aPar.Value));
        }

        return new WWW(uriBuilder.ToString());
    }

    /// <summary>
    /// POST格式化
    /// </summary>
    /// <param name="_dataDict">dictionary类型的数据</param>
    private static WWW PostFormat(string _url, Dictionary<string, string> _dataDict)
    {
        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> aPar in _dataDict)
        {
            form.AddField(aPar.Key, aPar.Value);
        }
        return new WWW(_url, form);
    }

    #region 请求事件
    /// <summary>
    /// 请求成功后回调
    /// </summary>
    public event Action<WWW> Event_RequestSuccess;
    /// <summary>
    /// 请求失败后回调
    /// </summary>
    public event Action<string> Event_RequestFail;
    #endregion
}
