/*
 * Sets up the end-of-area marker on the rail map: it resizes for the 5x8 aspect, decides from save
 * data or profile data whether to show the all-clear state, places itself relative to the area
 * layout, and plays the last-stage key-release animation. LastStageRelease stores a callback that
 * AnimationEndCallback later invokes, so the two must run in that order.
 */
using System;
using UnityEngine;

namespace RailMap
{
    /// <summary>
    /// エリア終点.
    /// </summary>
    public class RailMapEnd : MonoBehaviour
    {
        /// <summary>
        /// transform.
        /// </summary>
        [SerializeField]
        private Transform m_transform;

        /// <summary>
        /// UIWidget.
        /// </summary>
        [SerializeField]
        private UIWidget m_widget;

        /// <summary>
        /// 当たり判定.
        /// </summary>
        [SerializeField]
        private BoxCollider m_collider;

        /// <summary>
        /// アニメーター.
        /// </summary>
        [SerializeField]
        private Animator m_animator;

        /// <summary>
        /// クリアアニメーションコールバック.
        /// </summary>
        private Action m_callback;

        [SerializeField] private UICompositeToggle m_toggle;

        [SerializeField] private TweenScale[] m_tweens;

        [SerializeField] private GameObject m_tapText;

        /// <summary>
        /// 幅と位置を再設定.
        /// </summary>
        public void SetAreaData()
        {
            // On 5x8 aspect the widget height is scaled by br and truncated, and the width becomes
            // fw; for example, height 200 with br 1.25 gives 250. The collider is resized to match
            // so taps cover the whole widget.
            if (RootViewController.aspect5x8) {
                int height = (int)(this.m_widget.height * RootViewController.br);
                this.m_widget.SetDimensions(RootViewController.fw, height);
                this.m_collider.size = new Vector2(RootViewController.fw, height);
            }

            var isAllStageClear = false;

            var data = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets;

            // The clear check depends on whether the area set keyed 13 exists. If it does, clear
            // means the last stage in its stageList is cleared, which needs a non-empty list.
            // Otherwise the profile-based check is used. Each branch enables a different tween.
            if (data.ContainsKey(13))
            {
                var area = data[13];

                if (SaveData.IsClearStage(area.stageList[area.stageList.Count - 1].stageId))
                {
                    isAllStageClear = true;

                    m_toggle.booleanValue = false;
                    m_tweens[1].enabled = true;
                }
            }
            else
            {
                isAllStageClear = IsStageAllClear();

                if(isAllStageClear) m_tweens[0].enabled = true;
            }

            // The tap prompt follows whichever clear check ran.
            m_tapText.SetActive(isAllStageClear);
        }

        /// <summary>
        /// エリア終点の表示位置を設定.
        /// </summary>
        public void SetPosition(float baseY, int height, float scale)
        {
            // The widget height is added half above baseY + height; with baseY 100, height 400 and
            // widget height 200, y is 600.
            this.m_transform.localPosition = new Vector2(0, baseY + height + (this.m_widget.height / 2));
        }

        /// <summary>
        /// 最終ステージの鍵解放演出の位置設定.
        /// </summary>
        public void SetLastPosition(float baseY, int height, float scale)
        {
            // Unlike SetPosition, this subtracts half the widget height, so the same inputs (100,
            // 400, 200) give y 400.
            this.m_transform.localPosition = new Vector2(0, baseY + height - (this.m_widget.height / 2));
        }

        /// <summary>
        /// 最終面の鍵解放演出開始.
        /// </summary>
        public void LastStageRelease(Action callback)
        {
            this.m_animator.Play("map_root_end_open");
            // Only the most recent callback is kept, and AnimationEndCallback depends on this
            // having run first.
            this.m_callback = callback;
        }

        /// <summary>
        /// エリアクリア演出終了コールブック.
        /// </summary>
        public void AnimationEndCallback()
        {
            this.m_callback();
        }

        private bool IsStageAllClear()
        {
            var allStageCount = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count;

            // Clear when the profile's stage_clear count reaches the number of stages in
            // StageInfoSet, or when the global flag is set; with 50 stages, stage_clear 50 returns
            // true.
            return SCAPI_UserProfile.Data.USER_PROFILE.stage_clear >= allStageCount || SingletonMonoBehaviour<GlobalParamObject>.Instance.IsAllStageClear;
        }

        public void WebViewOpen()
        {
        }
    }
}
