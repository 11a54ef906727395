/*
 * Present counts: total, card and non-card. card_detail splits cards into diver and material and
 * starts null.
 */
using System;

namespace ServerClientAPI.ResponseData {
[System.Serializable]
public class PresentCount
{
    public int total = 0;
    public int card = 0;
    public int not_card = 0;

    public CardDetail card_detail = null;

    public class CardDetail
    {
        public int diver = 0;
        public int material = 0;
    }
}
}
