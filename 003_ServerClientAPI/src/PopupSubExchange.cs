/*
 * Fills up to three labels of a small exchange popup and skips any label that is not assigned.
 */
using UnityEngine;

public class PopupSubExchange : MonoBehaviour
{
    [SerializeField]
    private UILabel _lblText;

    [SerializeField]
    private UILabel _lblCoin;

    [SerializeField]
    private UILabel _lblPoint;

    public void setText(string str)
    {
        if(_lblText)
        {
            _lblText.text = str;
        }
    }
    public void setCoin(int coin)
    {
        if (_lblCoin)
        {
            // "n0" adds group separators for the current culture, for example 12345 becomes
            // "12,345".
            _lblCoin.text = coin.ToString("n0");
        }
    }
    public void setPoint(int point)
    {
        if (_lblPoint)
        {
            _lblPoint.text = point.ToString("n0");
        }
    }
}
