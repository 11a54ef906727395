/*
 * Shows one mission reward: a null reward hides both icons; otherwise the reward's category
 * chooses between the diver face icon, set up as a card or a custom skill, and the item icon built
 * from SaveData sprites. Card icons get a button that opens the reward profile; gacha ticket items
 * gain an extra effect object that is kept across calls and destroyed when a later item is not a
 * ticket.
 */
using UnityEngine;

public class UIViewReward : MonoBehaviour
{
    public virtual void Setup(MissionReward reward)
    {
        if (reward != null)
        {
            // iconId and itemId are stored before SetupRewardItem, which reads them rather than
            // the reward.
            this.iconId = reward.reward_item_icon;
            this.itemId = reward.reward_item_id;
            SetupRewardItem(reward);
        }
        else
        {
            if(this.itemIcon)
            {
                this.itemIcon.gameObject.SetActive(false);
            }
            if(this.diverIcon)
            {
                this.diverIcon.gameObject.SetActive(false);
            }
        }
    }

    #region  Reward

    [SerializeField]
    private ItemIcon itemIcon;
    private GameObject ticketObject;

    [SerializeField]
    private FaceIconSimpleObject diverIcon;

    [SerializeField]
    private int iconId=0;

    [SerializeField]
    private int itemId = 0;

    //アイテムのとき  ->itemIcon
    //ダイバーのとき、カスタムスキルのとき ->diverIcon
    void SetupRewardItem(MissionReward reward)
    {
        if (reward.reward_category == MISSON_REWARD_CATEGORY.card)
        {
            //カードのとき
            diverIcon.gameObject.SetActive(true);
            itemIcon.gameObject.SetActive(false);
            // A card reward's item id is the diver key looked up in DiverSets for face, attributes
            // and rarity.
            var data = RootController.Instance.diverData.DiverSets[ itemId ];
            diverIcon.SetFaceIcon(data.image_id);
            diverIcon.SetAttribute((ELEMENT)data.attribution);
            diverIcon.SetSubAttribute((ELEMENT)data.attribution_sub);
            diverIcon.SetRarity(data.rarity);
            var btn = diverIcon.GetComponent<ButtonObject>();
            // Assigning callBack replaces any handler from an earlier Setup rather than adding
            // another one.
            btn.callBack = (i, p) =>
            {
                Menu.MenuSubRoot.OpenProfileMissionReward(reward);
				SingletonMonoBehaviour< SoundManager >.Instance.PlaySE("Menu", 2);
            };
        }
        else if (reward.reward_category == MISSON_REWARD_CATEGORY.customskill)
        {
            //カスタムスキルのとき
            diverIcon.gameObject.SetActive(true);
            itemIcon.gameObject.SetActive(false);
            diverIcon.MakeCustomSkillItem(reward.reward_item_id);
        }
        else
        {
            //上記以外（アイテム）のとき
            diverIcon.gameObject.SetActive(false);
            itemIcon.gameObject.SetActive(true);
            string spriteName = SaveData.GetIconSpriteName(iconId);
            itemIcon.SetIcon(spriteName, SaveData.GetIconFrameSpriteName(iconId), SaveData.GetIconBGSpriteName(iconId), SaveData.GetIconSpriteColor(iconId));

            //ガチャチケットなら、追加エフェクトつける
            if (spriteName.Contains("gacha_ticket_base"))
            {
                // The effect prefab is loaded from Resources under the sprite name and created
                // only once; later ticket setups just recolour its bg sprite.
                if (ticketObject == null)
                {
                    ticketObject = NGUITools.AddChild(itemIcon.gameObject, Resources.Load(spriteName) as GameObject);
                }

                ticketObject.transform.Find("bg").GetComponent<UISprite>().color = SaveData.GetIconSpriteColor(iconId);
            }
            else if (ticketObject != null)
            {
                Destroy(ticketObject);
            }
        }
    }

    #endregion
}
