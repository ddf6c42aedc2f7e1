/*
 * Fills three labels with a purchase option's price, coin amount and bonus coins.
 */
using UnityEngine;

public class ChargeItem : MonoBehaviour {
    [SerializeField]
    public int _price;
    [SerializeField]
    public int _coin;
    [SerializeField]
    public int _extra;

    [SerializeField]
    private UILabel _priceLabel;

    [SerializeField]
    private UILabel _coinLabel;

    [SerializeField]
    private UILabel _extraLabel;

	/// <summary>
	/// Runs once in Awake, so later changes to the fields don't reach the labels.
	/// </summary>
	void Awake () 
    {
        _priceLabel.text = _price + "元";
        _coinLabel.text = _coin + "金币";
        _extraLabel.text = "另赠送" + _extra + "金币";
	}
}
