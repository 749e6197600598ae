/*
 * A search-result row that shows a legion once its LegionData reports IsReady, spinning a loading
 * icon until then, and passes its data to the parent U_Search's Detail on click.
 */
using Ixvirex.Networking;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex.Tank.UI.V3
{
    public class U_LegionSearchItem : MonoBehaviour, IUGUIVirtualScrollingTile
    {
        public RectTransform Container;
        public Button Btn;
        public Image LoadingSprite;
        public Text Id;
        public Text Name;
        public Text Score;
        public Text Verify;
        public Text Number;

        private LegionData mData;
        private bool mGetParent;

        private U_Search SearchUI;
        private void Start()
        {
            Btn.onClick.AddListener(Container_Click);
        }

        private void Container_Click()
        {
            if (null != mData)
            {
                SoundMgr.ClickSound();
                GetComponentInParent<U_Search>().Detail(mData);
            }
        }

        public int VirtualScrollItemIndex { get; set; }
        public void OnScrollPanelItemVirtualize(object backingListItem)
        {
            // Tiles are reused for other rows, so a wait still running for earlier data is stopped
            // before it can overwrite this row.
            StopAllCoroutines();
            // Expects a non-null LegionData; the cast result is dereferenced right away.
            mData = backingListItem as LegionData;
            if (mData.IsReady)
            {
                UpdateData();
            }
            else
            {
                StartCoroutine(CoDelayUpdateData());
            }

            // The parent U_Search is looked up once and then told each newly shown index.
            if( false == mGetParent ) 
            { 
                mGetParent = true;
                SearchUI = GetComponentInParent<U_Search>();
            }
            SearchUI.UpdateItemIndex(VirtualScrollItemIndex);
        }

        private void UpdateData()
        {
            Id.text = mData.Id;
            Name.text = string.Format("[{0}] {1}", mData.Tag, mData.Name);
            Score.text = mData.Score.ToString();
            // Type 0 shows the lgn044 text; any other type shows lgn043.
            Verify.text = 0 == (int)mData.Type ? dfGuiTools.GetLang("lgn044") : dfGuiTools.GetLang("lgn043");
            Number.text = string.Concat(mData.Number, "/", mData.Max);
            Loading(false);
        }

        private IEnumerator CoDelayUpdateData()
        {
            Loading(true);
            // Polls once per frame, turning the icon 200 degrees per second, then fills the fields
            // and hides the spinner.
            while (!mData.IsReady)
            {
                LoadingSprite.transform.Rotate(Vector3.back * 200f * Time.deltaTime, Space.Self);
                yield return 0;
            }
            UpdateData();
        }

        private void Loading(bool b)
        {
            Utility.SetActive(LoadingSprite, b);
            Utility.SetActive(Id, !b);
            Utility.SetActive(Name, !b);
            Utility.SetActive(Score, !b);
            Utility.SetActive(Verify, !b);
            Utility.SetActive(Number, !b);
        }
    }
}
