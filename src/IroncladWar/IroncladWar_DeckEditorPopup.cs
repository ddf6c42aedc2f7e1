/*
 * Holds the widgets of a popup that shows faction details, descriptions, a referenced trap
 * description and flavour text. Setup only hides the popup. ResetUI hides the faction block and
 * every text label and blanks their contents. The icon is set to IW_GameConstants._emptySpriteName
 * rather than an empty string.
 */
using UnityEngine;
using Impeller;



namespace IroncladWar 
{
public class IroncladWar_DeckEditorPopup : MonoBehaviour
{
	public Transform _table;
	public Transform _cardPivot;
	public GameObject _factionParent;
    public UILabel _factionTitle;
    public UILabel _factionName;
	public UISprite _factionIcon;
	public UILabel _description;
	public UILabel _description1;
	public UILabel _referencedTrapDescription;
    public UILabel _flavorText;
	public UILabel _flavorAttribute;
    public UITable _factionTable;
	public UISprite _back;
	public Transform _tableStartX;
	
	public void Setup()
	{		
		gameObject.SetActive(false);
	}
	
	public void ResetUI()
	{
		_factionParent.SetActive(false);
		
		_description.gameObject.SetActive(false);
		_description1.gameObject.SetActive(false);
		_referencedTrapDescription.gameObject.SetActive(false);
        _flavorText.gameObject.SetActive(false);
        _flavorAttribute.gameObject.SetActive(false);
		
		_factionTitle.text = string.Empty;
		_factionName.text = string.Empty;
		_factionIcon.spriteName = IW_GameConstants._emptySpriteName;
		_description.text = string.Empty;
		_description1.text = string.Empty;
		_referencedTrapDescription.text = string.Empty;
		_flavorText.text = string.Empty;
		_flavorAttribute.text = string.Empty;
	}
}
}
