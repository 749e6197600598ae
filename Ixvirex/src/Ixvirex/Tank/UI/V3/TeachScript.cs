/*
 * TeachData is a cursor that callers move with SetIndex, IncreaseStep and Reset. While HasRemain
 * is true, they read the current step's StepSetting through Setting and Tag. The static
 * constructor gathers the TEACH_ step arrays into CURRICULUM_ARRAY, and each array's position
 * there is its curriculum index. The number in an array's name is not that index:
 * TEACH_10_EXPERIENCE_MODE sits at 5 and TEACH_5_RECRUIT at 6. Each StepSetting pairs a target Tag
 * and a CompleteCode with an ArrowInfo and an ExplainInfo, which place the guide arrow and the
 * text.
 */
using System;
using UnityEngine;

namespace Ixvirex.Tank.UI.V3
{
    /// <summary>
    /// Static tutorial data. Each curriculum is an ordered list of steps, and each step waits for
    /// one completion code from its target.
    /// </summary>
    public static class TeachScript
    {
        #region 課程架構

        /// <summary>
        /// Cursor into CURRICULUM_ARRAY. Index picks the curriculum and Step picks the position
        /// inside it.
        /// </summary>
        public class TeachData
        {
            /// <summary>
            /// The constructor goes through SetIndex, so a new cursor gets the same clamping and
            /// starts at step 0, just like a later switch of curriculum.
            /// </summary>
            public TeachData(int index)
            {
                SetIndex(index);
            }

            /// <summary>
            /// Only SetIndex and Reset change Index. Its value is used directly as the position in
            /// CURRICULUM_ARRAY, which holds seven entries, 0 to 6.
            /// </summary>
            public int Index { get; private set; }
            /// <summary>
            /// Ranges from 0 to Count inclusive. A value equal to Count means the curriculum is
            /// finished, not a seventh or twelfth step.
            /// </summary>
            public int Step { get; private set; }

            /// <summary>
            /// Reading these at Step == Count throws an out-of-range error. Callers check HasRemain
            /// before touching Setting.
            /// </summary>
            public CurriculumData Curriculum { get { return CURRICULUM_ARRAY[Index]; } }
            /// <summary>
            /// This returns the TEACH_ array itself, not a copy. Editing an element through it
            /// changes the shared static step data for every TeachData.
            /// </summary>
            public StepSetting[] StepSettings { get { return Curriculum.StepSetting; } }
            public StepSetting Setting { get { return StepSettings[Step]; } }
            /// <summary>
            /// Count is recomputed from the current Index on every read. For example, Index 0 gives
            /// 3, Index 3 gives 11 and Index 6 gives 7.
            /// </summary>
            public int Count { get { return StepSettings.Length; } }

            /// <summary>
            /// Tag reads through Setting, so it throws in the same way once Step reaches Count.
            /// </summary>
            public string Tag { get { return Setting.Tag; } }
            /// <summary>是否尚有剩餘步驟</summary>
            public bool HasRemain { get { return Step < Count; } }

            /// <summary>
            /// SetIndex always restarts at the first step. Moving to the next curriculum, as a
            /// ContinueNext chain does, therefore begins that curriculum from its start.
            /// </summary>
            public void SetIndex(int index)
            {
                // Clamped to at most INDEX_FINAL. For example, SetIndex(9) gives Index 5. Negative
                // values are not clamped.
                Index = Mathf.Min(index, TeachManager.INDEX_FINAL);
                // The reset is needed because curricula differ in length. Suppose a cursor is at
                // Step 10 in index 3 and is moved to index 4, which has 3 steps. Step 10 would
                // already be past Count, HasRemain would be false, and curriculum 4 would be
                // skipped entirely.
                Step = 0;
            }

            /// <summary>
            /// Worked example with Count 3: Step 2 becomes 3 and HasRemain turns false. A further
            /// call computes Min(4, 3), which is still 3.
            /// </summary>
            public void IncreaseStep()
            {
                // Stops at Count, so HasRemain turns false and stays false even if this is called
                // again.
                Step = Mathf.Min(Step + 1, Count);
            }

            /// <summary>
            /// Unlike SetIndex, Reset does no clamping. It goes straight to curriculum 0, which
            /// always exists because CURRICULUM_ARRAY is never empty after the static constructor.
            /// </summary>
            public void Reset()
            {
                Index = 0;
                Step = 0;
            }

            public override string ToString()
            {
                // This reads Count, so it shows the current curriculum's length. For example,
                // index 3 at its fifth step prints "3 - 4 / 11".
                return string.Format(@"{0} - {1} / {2}", Index, Step, Count);
            }
        }

        /// <summary>
        /// 課程(教學)的資料
        /// </summary>
        public class CurriculumData
        {
            /// <summary>引導的步驟內容</summary>
            public StepSetting[] StepSetting = new StepSetting[0];

            /// <summary>步驟全部完成時，繼續做下一個分類的教學</summary>
            public bool ContinueNext;

            /// <summary>
            /// Defaults to no steps, so a curriculum with no steps ends at once, or chains if
            /// ContinueNext is set.
            /// </summary>
            public CurriculumData()
            {
            }
        }

        /// <summary>
        /// Tutorial sections beside the lobby's own curricula (CURRICULUM_ARRAY, resumed from the
        /// server's get_teach_step), started through TeachManager.GetTeachIndex and StartTeach.
        /// </summary>
        public enum TeachType
        {
            /// <summary>
            /// The loot game's tutorial (LootGame.StartTeach). Its screens send the completion
            /// codes GuideStep.AC_CLICK_LOOTGAME_ENEMY, AC_CLICK_LOOTGAME_FRIEND and 1103 to 1105,
            /// but no curriculum is written for it here.
            /// </summary>
            LootGame
        }

        #endregion 課程架構

        #region Tag 分類教學

        /// <summary>有關操作的教學</summary>
        public static readonly CurriculumData[] CURRICULUM_ARRAY = null;

        /// <summary>關於等級獎勵的教學</summary>
        public static readonly StepSetting[] TEACH_0_LEVEL_REWARD = new StepSetting[]
        {
            new StepSetting()
            {
                // CompleteCode is the value that StepEndGoNext must receive to move past this
                // step. CoreDone marks the step whose completion is reported to the server.
                Tag = @"LevelReward_Btn",
                CompleteCode = 101,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = -90f,
                    Offset = new Vector2(0f, 10f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial48",
                }
            },
            new StepSetting()
            {
                Tag = "LevelReward_ReceiveBtn",
                CompleteCode = 102,
                CoreDone = true,
                ArrowInfo = new ArrowInfo()
                {
                    Offset = new Vector2(0f, 0f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial34",
                }
            },
            new StepSetting()
            {
               Tag = "LevelReward_CloseBtn",
               CompleteCode = 103,
               ArrowInfo = new ArrowInfo()
               {
                   Angle = 45f,
                   Offset = new Vector2(-10f, 0f),
               },
               ExplainInfo = new ExplainInfo()
               {
                   LangKey = "tutorial47",
               }
            },

        };

        /// <summary>借助副武器痛扁沙包</summary>
        public static readonly StepSetting[] TEACH_1_SUBWEAPON = new StepSetting[]
        {
            new StepSetting()
            {
              // This curriculum has five steps, and CoreDone is on the third, the purchase. The
              // last two entries are identical HomeBtn steps with code 1, but each is a separate
              // step. So Count is 5, and code 1 must complete a step twice before HasRemain turns
              // false. GarageBtn with code 201 also appears as the final step of TEACH_5_RECRUIT,
              // there with text key tutorial39.
              Tag = @"GarageBtn",
              CompleteCode = 201,
              ArrowInfo = new ArrowInfo()
              {
                  Angle = 180f,
                  Offset = new Vector2(0f, -20f),
              },
              ExplainInfo = new ExplainInfo()
              {
                  LangKey = "tutorial04",
              }
            },
            new StepSetting()
            {
                Tag = @"SubWeaponBtn",
                CompleteCode = 202,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 180f,
                    Offset = new Vector2(0f, 0f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial05",
                }
            },
            new StepSetting()
            {
                Tag = @"BuySubWeapon40006",
                CompleteCode = 203,
                CoreDone = true,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 270f,
                    Offset = new Vector2(0f, 0f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial06",
                }
            },
            new StepSetting()
            {
                Tag = @"HomeBtn",
                CompleteCode = 1,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 45f,
                    Offset = new Vector2(-50f, -50f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial33",
                }
            },
            new StepSetting()
            {
                Tag = @"HomeBtn",
                CompleteCode = 1,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 45f,
                    Offset = new Vector2(-50f, -50f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial33",
                }
            }
        };

        /// <summary>當第一次進入任務介面時</summary>
        public static readonly StepSetting[] TEACH_2_MISSION = new StepSetting[]
        {
            new StepSetting()
            {
              // Five steps, with CoreDone on MissionItem, the third. The RewardCloseBtn step sets
              // no ArrowInfo or ExplainInfo, so it keeps the defaults from StepSetting's field
              // initializers: an arrow at angle 0 with no offset, and the default LangKey. As in
              // TEACH_1, the last two steps both finish on code 1.
              Tag = @"MissionBtn",
              CompleteCode = 301,
              ArrowInfo = new ArrowInfo()
              {
                  Angle = 270f,
                  Offset = new Vector2(-46f, -46f),
              },
              ExplainInfo = new ExplainInfo()
              {
                  LangKey = "tutorial10",
              }
            },
            new StepSetting()
            {
                Tag = @"AchievementBtn",
                CompleteCode = 302,
                HideMask = true,
                ArrowInfo = new ArrowInfo()
                {
                    Offset = new Vector2(0f, 50f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial11",
                }
            },
            new StepSetting()
            {
                Tag = @"MissionItem",
                CompleteCode = 303,
                CoreDone = true,
                HideMask = true,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 90f,
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial34",
                }
            },
            new StepSetting()
            {
                Tag = @"RewardCloseBtn",
                CompleteCode = 1,
                HideMask = true,
            },
            new StepSetting()
            {
                Tag = @"MissionReturnBtn",
                CompleteCode = 1,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 45f,
                    Offset = new Vector2(34f, -48f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial33",
                }
            }
        };

        /// <summary>當第一次進入收禮物介面時</summary>
        public static readonly StepSetting[] TEACH_3_RECEIVE_GIFT = new StepSetting[]
        {
            new StepSetting()
            {
              // At eleven steps this is the longest curriculum, and its CoreDone step is only the
              // second, GetGiftBtn. It sits at index 3 with no ContinueNext, so the chain that
              // starts at index 0 ends when this curriculum finishes. The tag DeathMathcMode is
              // written exactly as it appears here. The integer -85 in the SubWeapon_40001 offsets
              // converts implicitly to float.
              Tag = @"RewardBtn",
              CompleteCode = 401,
              ArrowInfo = new ArrowInfo()
              {
                  Angle = 270f,
                  Offset = new Vector2(-46f, -44f),
              },
              ExplainInfo = new ExplainInfo()
              {
                  LangKey = "tutorial13",
              }
            },
            new StepSetting()
            {
                Tag = @"GetGiftBtn",
                CompleteCode = 402,
                HideMask = true,
                CoreDone = true,
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial34",
                }
            },
            new StepSetting()
            {
                Tag = @"InboxReturnBtn",
                CompleteCode = 1,
                HideMask = true,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 45f,
                    Offset = new Vector2(34f, -48f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial33",
                }
            },
            new StepSetting()
            {
                Tag = @"DeathMathcMode",
                CompleteCode = 403,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 90f,
                    Offset = new Vector2(0f, 0f),
                    LightOffset = new Vector2(1f, 37f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial12",
                    Offset = new Vector2(0f, 250f),
                }
            },
            new StepSetting()
            {
                Tag = @"SubWeaponSlotBtn2",
                CompleteCode = 404,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 180f,
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial42",
                }
            },
            new StepSetting()
            {
                Tag = @"SubWeapon_40001",
                CompleteCode = 405,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 180f,
                    Offset = new Vector2(80f, -85),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial43",
                }
            },
            new StepSetting()
            {
                Tag = @"SbSelector_UnEquipBtn",
                CompleteCode = 406,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 180f,
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial44",
                }
            },
            new StepSetting()
            {
                Tag = @"SubWeapon_40006",
                CompleteCode = 407,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 180f,
                    Offset = new Vector2(80f, -85),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial45",
                }
            },
            new StepSetting()
            {
                Tag = @"SbSelector_EquipBtn",
                CompleteCode = 408,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 180f,
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial46",
                }
            },
            new StepSetting()
            {
                Tag = @"SbSelector_BackBtn",
                CompleteCode = 409,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 45f,
                    Offset = new Vector2(-10f, -10f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial47",
                }
            },
            new StepSetting()
            {
                Tag = @"GarageBattleBtn",
                CompleteCode = 410,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 270f,
                    Offset = new Vector2(-125f, 70f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial35",
                }
            }
        };

        /// <summary>新手仨天獎勵的教學</summary>
        public static readonly StepSetting[] TEACH_4_NEW_USER_BONUS = new StepSetting[]
        {
            new StepSetting()
            {
                // Three steps, with CoreDone on the receive button. This array is index 4, and its
                // ContinueNext leads to index 5, which is TEACH_10_EXPERIENCE_MODE, not
                // TEACH_5_RECRUIT. The completion codes in the first arrays follow the name's
                // number plus one in the hundreds: 101 to 103, 201 to 203, 501 to 503 and so on.
                Tag = @"NewUserBonus_Btn",
                CompleteCode = 501,
                ArrowInfo = new ArrowInfo()
                {
                    Offset = new Vector2(0f, 10f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial49",
                }
            },
            new StepSetting()
            {
                Tag = "NewUserBonus_ReceiveBtn",
                CompleteCode = 502,
                CoreDone = true,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = -90f,
                    Offset = new Vector2(0f, 0f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial34",
                }
            },
            new StepSetting()
            {
               Tag = "NewUserBonus_CloseBtn",
               CompleteCode = 503,
               ArrowInfo = new ArrowInfo()
               {
                   Angle = 45f,
                   Offset = new Vector2(-10f, 0f),
               },
               ExplainInfo = new ExplainInfo()
               {
                   LangKey = "tutorial47",
               }
            },
        };

        /// <summary>當玩家首次進入菲斯體驗賽時可以看到新手吐司 和 教學</summary>
        public static readonly StepSetting[] TEACH_10_EXPERIENCE_MODE = new StepSetting[]
        {
            new StepSetting()
            {
              // Index 5 has three steps, and none of them sets CoreDone. Its last step reuses
              // GarageBattleBtn and code 410 from TEACH_3_RECEIVE_GIFT, but shows tutorial52
              // instead of tutorial35. Like TEACH_3_RECEIVE_GIFT, this step sets a LightOffset and
              // moves its text by (0, 250).
              Tag = @"ExperienceMode",
              CompleteCode = 1101,
              ArrowInfo = new ArrowInfo()
              {
                  Angle = 90f,
                  Offset = new Vector2(0f, 0f),
                  LightOffset = new Vector2(0f, 13f),
              },
              ExplainInfo = new ExplainInfo()
              {
                  LangKey = "tutorial50",
                  Offset = new Vector2(0f, 250f),
              }
            },
            new StepSetting()
            {
                Tag = @"ExpLevel1Btn",
                CompleteCode = 1102,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 180f,
                    Offset = new Vector2(0f, 0f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial51",
                }
            },
            new StepSetting()
            {
                Tag = @"GarageBattleBtn",
                CompleteCode = 410,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 270f,
                    Offset = new Vector2(-125f, 70f),
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial52",
                }
            }
        };

        /// <summary>當完成任務後的招募教學</summary>
        public static readonly StepSetting[] TEACH_5_RECRUIT = new StepSetting[]
        {
            new StepSetting()
            {
                // With HideMask set, the dim layer is off and the arrow is drawn without its lens,
                // but input is still limited to the allowed objects.
                Tag = @"MoreMoneyBtn",
                CompleteCode = 601,
                HideMask = true,
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial15",
                }
            },
            new StepSetting()
            {
               Tag = @"MoreMoneyBtn",
                CompleteCode = 601,
                HideMask = true,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 270f,
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial15",
                }
            },
            new StepSetting()
            {
                Tag = @"CrewBtn",
                CompleteCode = 602,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 180f,
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial16",
                }
            },
            new StepSetting()
            {
                Tag = @"RecruitBtn",
                CompleteCode = 603,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 180f,
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial17",
                }
            },
            new StepSetting()
            {
                Tag = @"RecruitSubmitBtn",
                CompleteCode = 604,
                HideMask = true,
                CoreDone = true,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 180f,
                },
            },
            new StepSetting()
            {
                Tag = @"",
                CompleteCode = 605,
                HideMask = true,
            },
            new StepSetting()
            {
                Tag = @"GarageBtn",
                CompleteCode = 201,
                HideMask = true,
                ArrowInfo = new ArrowInfo()
                {
                    Angle = 180f,
                },
                ExplainInfo = new ExplainInfo()
                {
                    LangKey = "tutorial39",
                }
            },
        };

        /// <summary>
        /// Array position is the curriculum index used by the server and by INDEX_FINAL. Reordering
        /// these entries changes which tutorial each saved index resumes. The ContinueNext flags
        /// chain 0 to 1 to 2 to 3, and 4 to 5.
        /// </summary>
        static TeachScript()
        {
            // A static readonly field can only be assigned here or in its initializer. C# runs all
            // static field initializers in text order before this constructor body, so every
            // TEACH_ array is already built when it is referenced below. If this array moved into
            // a field initializer placed above those declarations, it would capture null step
            // arrays.
            CURRICULUM_ARRAY = new CurriculumData[]
            {
                new CurriculumData() { StepSetting = TEACH_0_LEVEL_REWARD, ContinueNext = true },
                new CurriculumData() { StepSetting = TEACH_1_SUBWEAPON, ContinueNext = true },
                new CurriculumData() { StepSetting = TEACH_2_MISSION, ContinueNext = true },
                new CurriculumData() { StepSetting = TEACH_3_RECEIVE_GIFT },
                new CurriculumData() { StepSetting = TEACH_4_NEW_USER_BONUS, ContinueNext = true },
                new CurriculumData() { StepSetting = TEACH_10_EXPERIENCE_MODE },
                new CurriculumData() { StepSetting = TEACH_5_RECRUIT },
            };
        }

        #endregion Tag 分類教學

        #region 步驟設定

        /// <summary>每個步驟的定義</summary>
        public class StepSetting
        {
            /// <summary>
            /// Matched with Equals against the code passed to StepEndGoNext. Steps may share a
            /// code.
            /// </summary>
            public int CompleteCode;
            /// <summary>
            /// False by default. Steps such as AchievementBtn, MissionItem and GetGiftBtn set it to
            /// true.
            /// </summary>
            public bool HideMask;
            /// <summary>
            /// When true, finishing this step saves the next curriculum index to the server.
            /// </summary>
            public bool CoreDone = false;

            /// <summary>設定哪個對象有設置教學的 Tag</summary>
            public string Tag = string.Empty;

            /// <summary>放指引箭頭的設定</summary>
            public ArrowInfo ArrowInfo = new ArrowInfo();

            /// <summary>放此教學的文字說明</summary>
            public TeachScript.ExplainInfo ExplainInfo = new ExplainInfo();
        }

        /// <summary>
        /// Default: an arrow at 0 degrees with no offset. Offsets are in the arrow's UI units.
        /// </summary>
        public class ArrowInfo
        {
            /// <summary>
            /// No step in this file sets Hide or HideArrow, so every step shown here keeps both
            /// false.
            /// </summary>
            public bool Hide = false;
            public bool HideArrow = false;
            /// <summary>
            /// The step data uses 0, 45, 90, 180, 270 and -90. Both -90 and 270 appear, the former
            /// in the first step of TEACH_0 and the receive step of TEACH_4.
            /// </summary>
            public float Angle = 0f;
            public Vector2 Offset = Vector2.zero;
            /// <summary>
            /// Only the two mode-selection steps, DeathMathcMode and ExperienceMode, set this
            /// offset.
            /// </summary>
            public Vector2 LightOffset = Vector2.zero;
        }

        /// <summary>
        /// Pairs a text key with a position shift for the explanation. Only the two mode-selection
        /// steps move the text, each by (0, 250).
        /// </summary>
        public class ExplainInfo
        {
            /// <summary>
            /// Steps that omit ExplainInfo keep this default. Examples are RewardCloseBtn,
            /// RecruitSubmitBtn and the step with code 605.
            /// </summary>
            public string LangKey = string.Empty;
            public Vector2 Offset = Vector2.zero;
        }

        #endregion 步驟設定
    }
}
