/*
 * Asks the version server whether the running app version is still allowed and reports the answer
 * through OnVerifyResult. RequestValid sends ver and lang through UnityHttpRequest. A reply is
 * parsed as a JSON array into VerifyInfo, and a failed request becomes a valid VerifyInfo carrying
 * an error message. A reply that is not an array is only logged, so no result event fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ixvirex;

/// <summary>
/// バージョン検証（有効性の検証）
/// </summary>
[AddComponentMenu("Apk Verify/VersionVerify")]
public class VersionVerify : MonoBehaviour {
    private const string VERSION_CHECK_URL = "http://www.updates.example/tank/check_version.php";

    /// <summary>
    /// Replaced on every RequestValid call, each time with fresh success and fail handlers.
    /// </summary>
    private UnityHttpRequest mRequest;

    public event Action<VerifyInfo> OnVerifyResult = null;

    void OnDestroy()
    {
        OnVerifyResult = null;
    }

    #region Request

    public void RequestValid()
    {
        mRequest = new UnityHttpRequest(this, VERSION_CHECK_URL);
        mRequest.Event_RequestSuccess += OnRequestAssetSuccess;
        mRequest.Event_RequestFail += OnRequestAssetFail;

        mRequest.SetParam("ver", Platform.getAppVersion());
        mRequest.SetParam("lang", Platform.getSystemLanguage());

        mRequest.Submit();
    }

    //驗證結果を取得する。
    void OnRequestAssetSuccess(WWW www)
    {
		String jsonText = www.text;
        // Expects a positional array holding the validity flag, message, store link and direct
        // download URL.
        object[] ret = JsonFx.Json.JsonReader.Deserialize(jsonText, typeof(object[])) as object[];
        if (ret == null)
        {
            Debug.LogError(string.Format("取得驗證:{0}", jsonText));
            return;
        }

        SendValidResult(new VerifyInfo(new List<object>(ret)));
    }

    void OnRequestAssetFail(String err)
    {
        // A failed request counts as valid, so callers see IsValid true and carry on with this
        // message set.
        SendValidResult(new VerifyInfo(true, "request verify fail"));
    }

    #endregion

    void SendValidResult(VerifyInfo validInfo)
    {
        if (OnVerifyResult != null)
            OnVerifyResult(validInfo);
    }

    public class VerifyInfo
    {
        /// <summary>
        /// These defaults describe a valid result with no message or links.
        /// </summary>
        bool mIsValid = true;
        string mMsg = string.Empty;
        string mGoogleStore = string.Empty;
        string mAssignUrl = string.Empty;

        public VerifyInfo (List<object> list)
        {
            Refresh(list);
        }

        public VerifyInfo(bool valid, string msg, string googleStore = "", string downlaodUrl = "")
        {
            this.mIsValid = valid;
            this.mMsg = msg;
            this.mGoogleStore = googleStore;
            this.mAssignUrl = downlaodUrl;
        }

        public bool IsValid
        {
            get
            {
                return mIsValid;
            }
        }

        public string Msg
        {
            get
            {
                return mMsg;
            }
        }

        public string GoogleStore
        {
            get
            {
                return mGoogleStore;
            }
        }

        public string AssignUrl
        {
            get
            {
                return mAssignUrl;
            }
        }

        public void Refresh(List<object> list)
        {
            // Only the integer 1 counts as valid. For example, [0, "Please update", "", "u"] gives
            // IsValid false, that message, no store link and AssignUrl "u", so ApkDownloadUI would
            // offer only the direct download.
            this.mIsValid = Utility.GetIntValue(list, 0, 0) == 1;
            this.mMsg = Utility.GetStringValue(list, 1, string.Empty);
            this.mGoogleStore = Utility.GetStringValue(list, 2, string.Empty);
            this.mAssignUrl = Utility.GetStringValue(list, 3, string.Empty);
        }
    }
}
