/*
 * Decides, per app version, whether to show a rating prompt, keeping a version-to-counter map as
 * JSON in PlayerPrefs under "Rating". A counter of 0 means show, a positive counter counts down
 * through IgronOrNext, and int.MinValue means never again for that version. Read IsShow before the
 * other calls, since they index the current version's entry directly.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace Ixvirex.RatingRule
{
    //儲存存檔、讀取存檔
    public class RatingRule
    {
        const string RATING = "Rating";
        const int NEXT_TIME = 2;
        Dictionary<string, int> mRecord;
        string mVer = string.Empty;
        public RatingRule()
        {
            mRecord = new Dictionary<string, int>();
            mVer = Platform.getAppVersion();
            LoadRecord();
        }

        public bool IsShow
        {
            get
            {
                if (mRecord.ContainsKey(mVer))
                {
                    int count = mRecord[mVer];
                    if (count == int.MinValue)
                        return false;
                    if (count == 0)
                        return true;
                    else
                        return false;
                }
                else
                {
                    //清除記錄檔
                    PlayerPrefs.SetString(RATING, "{}");
                    mRecord.Clear();

                    // An unseen version wipes the records of every other version, both stored and
                    // in memory; the new 0 entry stays only in memory until a later WriteRecord.
                    mRecord.Add(mVer, 0);
                    return true;
                }
            }
        }

        public void IgronOrNext()
        {
            if (mRecord[mVer] > int.MinValue)
            {
                mRecord[mVer] -= 1;
                WriteRecord();
            }
        }

        public void Later()
        {
            // Setting 2 makes the prompt return after two IgronOrNext calls: 2 goes to 1, then to
            // 0, and then IsShow is true.
            mRecord[mVer] = NEXT_TIME;
            WriteRecord();
        }

        public void Over()
        {
            mRecord[mVer] = int.MinValue;
            WriteRecord();
        }

        //讀存檔
        void LoadRecord()
        {
            string text = PlayerPrefs.GetString(RATING, "{}");
            JsonReader reader = new JsonReader(text);
            mRecord = reader.Deserialize(typeof(Dictionary<string, int>)) as Dictionary<string, int>;
        }

        //寫存檔
        public void WriteRecord()
        {
            string text = JsonWriter.Serialize(mRecord);
            PlayerPrefs.SetString(RATING, text);
        }
    }
}
