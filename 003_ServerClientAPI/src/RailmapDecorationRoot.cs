/*
 * Fills the decoration panel from area data: for each entry it loads the prefab from Resources and
 * adds that many copies as children, initialising each with its entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class RailmapDecorationRoot : MonoBehaviour
{
    [SerializeField]
    private UIPanel panel;
    public UIPanel Panel { get { return this.panel; } }

    /// <summary>
    /// 装飾アイコンを初期化
    /// </summary>
    /// <param name="decorationList"></param>
    public void Initialize(List<AreaData.Decoration> decorationList)
    {
        foreach (var deco in decorationList)
        {
            var obj = (GameObject)Resources.Load(deco.prefab);
            // A missing prefab is logged and only that entry is skipped.
            if (obj == null)
            {
                Debug.LogError("##### Decoration Prefab Load Error : " + deco.prefab);
                continue;
            }

            // An amount of zero or less adds nothing.
            for (int i = 0; i < deco.amount; i++)
            {
                var symbol = NGUITools.AddChild(this.gameObject, obj).GetComponent<RailmapDecorationSymbol_Base>();
                // Copies the prefab's own scale onto the child.
                symbol.transform.localScale = obj.transform.localScale;
                symbol.Initialize(deco);
            }
        }
    }
}
