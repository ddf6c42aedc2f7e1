/*
 * Drives the deck list screen. Init hides the lobby, slides the scroll view and left paper in, and
 * wires the create and exit buttons. RefreshDeckList rebuilds one pooled tile per saved deck and
 * wires that tile's callbacks. Each change goes through IW_GameGlobal.CurrentProfile.Slot and is
 * followed by Save. Leaving for the editor or the lobby first runs TwnContent(false), and its
 * completion resets the scroll view before handing off. Update completes renames started from a
 * tile by polling the on-screen keyboard.
 */
using System;
using System.Linq;
using DG.Tweening;
using Impeller;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;

namespace IroncladWar
{
public class IroncladWar_DeckListWidget : MonoBehaviour
{
	[SerializeField] private GameObject _createButton;
	[SerializeField] private GameObject _exitButton;
	[SerializeField] public UIGrid _grid;
	[SerializeField] private Transform _gridTwnStart;
	[SerializeField] private Transform _gridTwnEnd;
	[SerializeField] private float _gridTwnInTime = .4f;
	[SerializeField] private float _gridTwnOutTime = .2f;
	[SerializeField] private LeanTweenType _gridTwnType = LeanTweenType.easeInOutQuad;
	/// <summary>
	/// Takes the deck to edit and a callback the editor calls with the result; the code that passes
	/// that callback decides whether the result becomes a new deck or overwrites an existing id.
	/// </summary>
	private Action<IW_Deck, Action<IW_Deck>> _onEditDeck;
	private Action _onExit;
	/// <summary>
	/// When true, a tile's select action writes SelectedSecondDeck; otherwise it rewrites
	/// SelectedDeck.
	/// </summary>
	private bool _selectingSecondDeck;
	
	[SerializeField] private UIPanel _scrollView;
	[SerializeField] private TweenPosition _pointerHand;
	
	[SerializeField] private Transform _leftPaper;
	[SerializeField] private Transform _leftPaperStart;
	[SerializeField] private LeanTweenType _leftPaperTwnType = LeanTweenType.easeInOutQuad;
	[SerializeField] private float _leftPaperTwnInTime = .4f;
	[SerializeField] private float _leftPaperTwnOutTime = .2f;
	
	/// <summary>
	/// Set together with _openKeyboard when a rename starts and cleared together in Update; its
	/// value is only read while a keyboard is open.
	/// </summary>
	private Maybe<long> _deckBeingRenamed = Maybe.Nothing;
	private Maybe<TouchScreenKeyboard> _openKeyboard = Maybe.Nothing;
	
	public UITexture _deck;
	public float _deckTwnTime;
	public LeanTweenType _deckTwnType = LeanTweenType.linear;
	
	/// <summary>
	/// Vector3.zero means the position has not been captured yet; TwnContent fills both on first
	/// use.
	/// </summary>
	private Vector3 _scrollViewInPosition = Vector3.zero;
	private Vector3 _scrollViewOffPosition = Vector3.zero;

    /// <summary>
    /// The first tile built by the last RefreshDeckList, which is the deck with the highest id; the
    /// Guide63ClickSaveDeck step points at it.
    /// </summary>
    private IW_Deck _guideDeck;

    public Transform[] FramePivots;
    private IroncladWar_LobbyWidget lobbyWidget;

    public void Setup()
    {
        // Shifts the grid right by half the width left after two cells: a 1000-wide panel with
        // 400-wide cells gives (1000 - 800) / 2 = 100.
        int halfSpareWidth = (int)((_scrollView.width - 2 * _grid.cellWidth) / 2f);

        Vector3 cachedPos = _grid.transform.localPosition;
        cachedPos.x += halfSpareWidth;
        _grid.transform.localPosition = cachedPos;

        gameObject.SetActive(false);
    }

	/// <summary>
	/// Polls the on-screen keyboard each frame; only a keyboard that finishes without being
	/// cancelled writes its text back as the deck name.
	/// </summary>
	private void Update()
	{
		if (_openKeyboard.HasValue)
		{
			if(_openKeyboard.Value.done || _openKeyboard.Value.wasCanceled)
			{
				if (!_openKeyboard.Value.wasCanceled)
				{
					// The stored id is looked up only when the keyboard finishes, and .Value
					// expects the deck to still exist then.
					var deck = IW_GameGlobal.CurrentProfile.Slot.GetDeck(_deckBeingRenamed.Value).Value;
					deck.Name = _openKeyboard.Value.text;
					IW_GameGlobal.CurrentProfile.Slot.UpdateDeck(_deckBeingRenamed.Value, deck);
					IW_GameGlobal.CurrentProfile.Save();
				}
				
				// Done and cancelled both clear the pending rename and rebuild the list, so the
				// keyboard is not polled again.
				_deckBeingRenamed = Maybe.Nothing;
				_openKeyboard = Maybe.Nothing;
				RefreshDeckList();
			}
		}
    }

    /// <summary>
    /// Stores the callbacks that every button and tile handler later reads, so it must run before
    /// the list is used.
    /// </summary>
    public void Init(Action<IW_Deck, Action<IW_Deck>> onEditDeck, Action onExit, bool selectingSecondDeck)
    {
        IW_Creator creator = IW_Creator.Instance();
        var BasicModeFirstWidgetInTutorial = creator.GuideWidget;
        lobbyWidget = creator.LobbyWidget;
        // At Guide47StartGame3 the lobby frame sprite is switched off and the current guide
        // removed before the lobby is hidden; the follow-up guide is created once the slide-in
        // ends.
        switch (BasicModeFirstWidgetInTutorial.CurrentGuide)
        {
            case IroncladWar_GuideWidget.GuideName.Guide47StartGame3:
                lobbyWidget.FramePivots1UISprite.enabled = false;
                lobbyWidget.SetDeckButtonParentToDeckToUse();
                BasicModeFirstWidgetInTutorial.DespawnCurrentGuide();
                BasicModeFirstWidgetInTutorial.RecoverBg();
                BasicModeFirstWidgetInTutorial.MakeBgTransparent();
                break;

            default:
                break;
        }
        lobbyWidget.gameObject.SetActive(false);
        gameObject.SetActive(true);
        // Panel and anchor are updated by hand right after activation, before RefreshDeckList
        // fills the grid and TwnContent reads the scroll view position.
        _scrollView.Update();
        _grid.GetComponent<UIAnchor>().Update();

		_onExit = onExit;
		_onEditDeck = onEditDeck;
		_selectingSecondDeck = selectingSecondDeck;
		
		RefreshDeckList();
		
		UIEventListener.Get(_createButton).onClick = delegate
		{
			// The create button does nothing while the current guide's numeric value is below 32.
			if ((int)BasicModeFirstWidgetInTutorial.CurrentGuide < 32)
			{
				return;
			}
			switch (BasicModeFirstWidgetInTutorial.CurrentGuide)
            {
                case IroncladWar_GuideWidget.GuideName.Guide48ClickCreateDeck:
                    SetCreateParent();
                    BasicModeFirstWidgetInTutorial.DespawnCurrentGuide();
                    BasicModeFirstWidgetInTutorial.RecoverBg();
                    BasicModeFirstWidgetInTutorial.MakeBgTransparent();
                    break;

                default:
                    break;
            }
			// TwnContent returns the left-paper tween, so this handler runs when the paper has
			// slid out.
			TwnContent(false).onComplete = delegate
			{
                _scrollView.transform.localPosition = new Vector3(_scrollView.transform.localPosition.x, 0f, _scrollView.transform.localPosition.z);
                _scrollView.clipOffset = new Vector2(0f, 0f);
                Destroy(_scrollView.GetComponent<SpringPanel>()); 
                // The editor gets an unsaved deck; a slot id is created only when the editor calls
                // back, so if it never calls back, no deck is added.
                onEditDeck(new IW_Deck() { Name = IW_GameGlobal.CurrentProfile.Slot.NewDeckName() }, delegate(IW_Deck newDeck)
				{
					var deckId = IW_GameGlobal.CurrentProfile.Slot.CreateDeck();
					IW_GameGlobal.CurrentProfile.Slot.UpdateDeck(deckId, newDeck);
					IW_GameGlobal.CurrentProfile.Save();
					RefreshDeckList();
				});
			};
		};
		
		// A tile's select action also reaches this handler by invoking it with null.
		UIEventListener.Get(_exitButton).onClick = delegate
		{
            IW_Creator.Instance().LobbyWidget.FromDeckListWidget = true;
            TwnContent(false).onComplete = delegate
			{
                _scrollView.transform.localPosition = new Vector3(_scrollView.transform.localPosition.x, 0f, _scrollView.transform.localPosition.z);
                _scrollView.clipOffset = new Vector2(0f, 0f);
                Destroy(_scrollView.GetComponent<SpringPanel>()); 
                PopModeOnNextUpdate();

                // Only in guide mode, at Guide64ClickUseDeck with the guide object active, is the
                // next guide pointed at the lobby's third frame pivot.
                if (IW_Creator.Instance().GlobalConfig.GuideMode &&
                    BasicModeFirstWidgetInTutorial.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide64ClickUseDeck &&
                    BasicModeFirstWidgetInTutorial.GuideWidgetGo.activeSelf)
                {
                    BasicModeFirstWidgetInTutorial.CreateNextGuide(lobbyWidget._framePivots[2]);
                    BasicModeFirstWidgetInTutorial.RecoverBg();
                    lobbyWidget.SetStartOrCannot(BasicModeFirstWidgetInTutorial.GuideWidgetTrans);
                    BasicModeFirstWidgetInTutorial.RedrawBg(null);
                }
			};
		};
		
		// The tween markers are only read for their positions, so they stay hidden.
		_gridTwnStart.gameObject.SetActive(false);
		_gridTwnEnd.gameObject.SetActive(false);

        if (BasicModeFirstWidgetInTutorial.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide47StartGame3)
        {
            // RefreshDeckList has already run and may have shown the hand for an empty list; at
            // Guide47StartGame3 it is hidden regardless.
            _pointerHand.gameObject.SetActive(false);
        }
        TwnContent(true).onComplete = delegate
        {
            // TwnContent switched dragging off; it comes back only once the slide-in finishes.
            _scrollView.GetComponent<UIScrollView>().dragEffect = UIScrollView.DragEffect.MomentumAndSpring;
            // A slot whose stored guid is Guide63ClickSaveDeck moves the live guide to that step,
            // so the case below runs.
            if (IW_GameGlobal.CurrentProfile.Slot.guid == IroncladWar_GuideWidget.GuideName.Guide63ClickSaveDeck)
            {
                BasicModeFirstWidgetInTutorial.CurrentGuide = IW_GameGlobal.CurrentProfile.Slot.guid;
            }
            switch (BasicModeFirstWidgetInTutorial.CurrentGuide)
            {
                case IroncladWar_GuideWidget.GuideName.Guide47StartGame3:
                    // The guide is created after the guide widget's DelayTime and is anchored to
                    // the first child of the first frame pivot.
                    LeanTween.delayedCall(BasicModeFirstWidgetInTutorial.DelayTime, delegate()
                    {
                        BasicModeFirstWidgetInTutorial.CreateNextGuide(FramePivots[0].GetChild(0));
                        BasicModeFirstWidgetInTutorial.RecoverBg();
                        BasicModeFirstWidgetInTutorial.RedrawBg(null);
                        SetCreateParent(BasicModeFirstWidgetInTutorial.GuideWidgetTrans);
                    });
                    break;

                case IroncladWar_GuideWidget.GuideName.Guide63ClickSaveDeck:
                    {
                        // Uses _guideDeck, which RefreshDeckList sets to the first (newest) deck it
                        // built; with no decks it stays null.
                        if (_guideDeck == null) break;
                        IroncladWar_DeckBehaviour deckBehaviour = _guideDeck._deckTrans.GetComponent<IroncladWar_DeckBehaviour>();
                        BasicModeFirstWidgetInTutorial.CreateNextGuide(deckBehaviour.FramePivots[0].GetChild(0));
                        BasicModeFirstWidgetInTutorial.RecoverBg();
                        // The tile is moved under the guide overlay before AfterSetDeckParent
                        // checks its parent, so that call takes the raising branch.
                        lobbyWidget.SetParentAndSetActive(deckBehaviour.transform, BasicModeFirstWidgetInTutorial.GuideWidgetTrans);
                        AfterSetDeckParent(deckBehaviour);


                        break;
                    }

                default:
                    break;
            }
        };
    }

    /// <summary>
    /// Chooses by the tile's current parent: under the guide overlay, the tile's five buttons lose
    /// their colliders and its preview sprites are drawn 100 orders higher; anywhere else, the
    /// colliders come back and the orders drop by 100.
    /// </summary>
    public void AfterSetDeckParent(IroncladWar_DeckBehaviour deck)
    {
        // Passing true includes inactive sprites, so hidden preview parts are shifted as well.
        SpriteRenderer[] sprites = deck.PreviewPivot.GetComponentsInChildren<SpriteRenderer>(true);
        if (deck.transform.parent == IW_Creator.Instance().GuideWidget.GuideWidgetTrans)
        {
            deck.DeckName.GetComponent<BoxCollider>().enabled = false;
            deck.EditButton.GetComponent<BoxCollider>().enabled = false;
            deck.RenameButton.GetComponent<BoxCollider>().enabled = false;
            deck.DuplicateButton.GetComponent<BoxCollider>().enabled = false;
            deck.DeleteButton.GetComponent<BoxCollider>().enabled = false;
            // Orders are shifted, not set, so each raise must be matched by exactly one lowering
            // call to restore the original values.
            for (int i = 0; i < sprites.Length; i++)
            {
                SpriteRenderer spriteRenderer = sprites[i];
                spriteRenderer.sortingOrder += 100;
            }
        }
        else
        {
            deck.DeckName.GetComponent<BoxCollider>().enabled = true;
            deck.EditButton.GetComponent<BoxCollider>().enabled = true;
            deck.RenameButton.GetComponent<BoxCollider>().enabled = true;
            deck.DuplicateButton.GetComponent<BoxCollider>().enabled = true;
            deck.DeleteButton.GetComponent<BoxCollider>().enabled = true;
            for (int i = 0; i < sprites.Length; i++)
            {
                SpriteRenderer spriteRenderer = sprites[i];
                spriteRenderer.sortingOrder -= 100;
            }
        }
    }

	/// <summary>
	/// Slides the scroll view along x between its on-screen and off-screen positions and slides the
	/// left paper in local x between 0 and _leftPaperStart. It returns only the paper tween.
	/// </summary>
	private LTDescr TwnContent(bool twnIn)
	{
        // Dragging is off and the panel is scrolled back to the top before moving, so the captured
        // positions exclude any scroll offset.
        _scrollView.GetComponent<UIScrollView>().dragEffect = UIScrollView.DragEffect.None;
        _scrollView.transform.localPosition = new Vector3(_scrollView.transform.localPosition.x, 0f, _scrollView.transform.localPosition.z);
        _scrollView.clipOffset = new Vector2(0f, 0f);

		// The first call records the current world position as on-screen, so that call must happen
		// while the panel sits in place.
		if(_scrollViewInPosition == Vector3.zero)
		{
			_scrollViewInPosition = _scrollView.transform.position;
		}
		
		if(_scrollViewOffPosition == Vector3.zero)
		{
			_scrollViewOffPosition = _scrollViewInPosition;
			// Off-screen differs from on-screen only in x, taken from _gridTwnStart.
			_scrollViewOffPosition.x = _gridTwnStart.transform.position.x;
		}
		
		// Both y values follow the panel's current y on every call, so only x is animated.
		_scrollViewOffPosition.y = _scrollViewInPosition.y = _scrollView.transform.position.y;
		// The panel is snapped to the opposite end first: with on x 0.5 and off x -2, sliding in
		// starts at -2 and moves to 0.5 over _gridTwnInTime.
		_scrollView.transform.position = twnIn ? _scrollViewOffPosition : _scrollViewInPosition;
				
		LeanTween.moveX(_scrollView.gameObject, twnIn ? _scrollViewInPosition.x : _scrollViewOffPosition.x,
			twnIn ? _gridTwnInTime : _gridTwnOutTime).setEase(_gridTwnType);
		
		if(twnIn) _leftPaper.transform.localPosition = _leftPaperStart.transform.localPosition;
		
		// Callers attach onComplete to this paper tween, so their handlers follow the paper, not
		// the panel.
		return LeanTween.moveLocalX(_leftPaper.gameObject, twnIn ? 0f : _leftPaperStart.transform.localPosition.x,
			twnIn ? _leftPaperTwnInTime : _leftPaperTwnOutTime).setEase(_leftPaperTwnType);
	}
	
	/// <summary>
	/// Rebuilds every tile from the saved slot. Each tile's handlers capture its own deckId, since
	/// both locals are declared inside the loop.
	/// </summary>
	private void RefreshDeckList()
	{
		// Highest id first. The query is deferred, so Count, All and the foreach each run the sort
		// again on the one GetDecks result.
		var decks = IW_GameGlobal.CurrentProfile.Slot.GetDecks().OrderByDescending(x => x.Item1);
		if (decks.Count() == 0)
		{
			// The pointer hand is shown only when there are no decks.
			_pointerHand.gameObject.SetActive(true);
		}
		else
		{
			_pointerHand.gameObject.SetActive(false);
			var hasInvalid = decks.All(x => x.Item2.Validate(SteamID.CurrentPlayer) != DeckValidationStatus.Valid);
		}
		
		
		// The old tiles are returned to the UI pool before new ones are built, so repeated
		// refreshes do not stack tiles.
		Utility.DespawnChildren(IW_GameConstants._uiPersistPoolName, IW_Creator.Instance().DeckListWidget._grid.transform);
		_guideDeck = null;
		foreach (var x in decks)
		{
			var deckId = x.Item1;
			var deck = x.Item2;
            // Only the first deck in the loop, the highest id, is kept for the guide.
            if (_guideDeck == null) _guideDeck = deck;
            deck.BuildTileScene(false, delegate
			{
				// Selecting a tile saves the choice and then leaves the screen.
				if(_selectingSecondDeck)
				{
					IW_GameGlobal.CurrentProfile.Slot.SelectedSecondDeck = deckId;
				}
				else
				{
					// The chosen deck is stored again under a fresh id from CreateDeck, and that
					// fresh id becomes SelectedDeck.
					IW_GameGlobal.CurrentProfile.Slot.DeleteDeck(deckId);
					var selectedDeckId = IW_GameGlobal.CurrentProfile.Slot.CreateDeck();
					IW_GameGlobal.CurrentProfile.Slot.UpdateDeck(selectedDeckId, deck);
					IW_GameGlobal.CurrentProfile.Slot.SelectedDeck = selectedDeckId;
				}
				IW_GameGlobal.CurrentProfile.Save();
				
				// Passing null runs the exit button's handler, so selecting slides the screen out
				// and calls _onExit.
				UIEventListener.Get(_exitButton).onClick(null);
			}, delegate
			{
				TwnContent(false).onComplete = delegate
				{
                    _scrollView.transform.localPosition = new Vector3(_scrollView.transform.localPosition.x, 0f, _scrollView.transform.localPosition.z);
                    _scrollView.clipOffset = new Vector2(0f, 0f);
                    Destroy(_scrollView.GetComponent<SpringPanel>());
                    // The deck is fetched again by id when editing starts, and the editor's result
                    // overwrites that same id.
                    _onEditDeck(IW_GameGlobal.CurrentProfile.Slot.GetDeck(deckId).Value, delegate(IW_Deck editedDeck)
					{
						IW_GameGlobal.CurrentProfile.Slot.UpdateDeck(deckId, editedDeck);
						IW_GameGlobal.CurrentProfile.Save();
						RefreshDeckList();
					});
				};
			}, delegate
			{
				var deckValue = IW_GameGlobal.CurrentProfile.Slot.GetDeck(deckId).Value;
				_deckBeingRenamed = deckId;
				// Only starts the rename; Update writes the name back when the keyboard closes.
				_openKeyboard = TouchScreenKeyboard.Open(deckValue.Name, TouchScreenKeyboardType.Default, false);
			}, delegate
			{
				// The copy gets its own new id, and the appended suffix marks it, while the source
				// deck is left unchanged.
				var newDeckId = IW_GameGlobal.CurrentProfile.Slot.CreateDeck();
				var cloneDeck = IW_GameGlobal.CurrentProfile.Slot.GetDeck(deckId).Value.Clone();
				cloneDeck.Name += " " + L._("(Copy)");
				IW_GameGlobal.CurrentProfile.Slot.UpdateDeck(newDeckId, cloneDeck);
				IW_GameGlobal.CurrentProfile.Save();
				RefreshDeckList();
			}, delegate
			{
			}, delegate
			{
				// Deleting rebuilds the list, so _guideDeck and the pointer hand follow the
				// remaining decks.
				IW_GameGlobal.CurrentProfile.Slot.DeleteDeck(deckId);
				IW_GameGlobal.CurrentProfile.Save();
				RefreshDeckList();
			});  
		}
		
		// Positions are laid out once after all tiles exist, then the grid component is switched
		// on.
		_grid.Reposition();
		IW_Creator.Instance().DeckListWidget._grid.GetComponent<UIGrid>().enabled = true;
	}
	
	/// <summary>
	/// Clears SelectedDeck and SelectedSecondDeck if either no longer passes Validate for the
	/// current player, saving after each clear. It then plays a shuffle sound and invokes _onExit
	/// at once.
	/// </summary>
	private void PopModeOnNextUpdate()
	{
		var deck = IW_GameGlobal.CurrentProfile.Slot.GetSelectedDeck();
		if(deck.HasValue && deck.Value.Validate(SteamID.CurrentPlayer) != DeckValidationStatus.Valid)
		{
			IW_GameGlobal.CurrentProfile.Slot.SelectedDeck = Maybe.Nothing;
			IW_GameGlobal.CurrentProfile.Save();
		}
		
		var secondDeck = IW_GameGlobal.CurrentProfile.Slot.GetSelectedSecondDeck();
		if(secondDeck.HasValue && secondDeck.Value.Validate(SteamID.CurrentPlayer) != DeckValidationStatus.Valid)
		{
			IW_GameGlobal.CurrentProfile.Slot.SelectedSecondDeck = Maybe.Nothing;
			IW_GameGlobal.CurrentProfile.Save();
		}

		Sounds.UI.PaperShuffle.All.PlayRandom();
		_onExit.Invoke();
	}
	
	public Transform CreateDeck()
	{
		// Spawns a deck tile from the UI pool under the grid, sized against the scroll view width.
		Transform instance_deck = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_Deck);
		var t = Utility.Spawn(IW_GameConstants._uiPersistPoolName, instance_deck, _grid.transform);
		Utility.MakeSizePerfect(t, instance_deck, _grid, _scrollView.width,2);
		return t;
	}

    /// <summary>
    /// Without a parent, the create button's parent is moved back under the left paper with the
    /// first frame sprite hidden; with a parent, for instance the guide overlay, it moves there
    /// with the sprite shown.
    /// </summary>
    private void SetCreateParent(Transform parent = null)
    {
        if (parent == null)
        {
            FramePivots[0].GetComponent<UISprite>().enabled = false;
            parent = _leftPaper;
        }
        else
        {
            FramePivots[0].GetComponent<UISprite>().enabled = true;
        }

        IW_Creator.Instance().LobbyWidget.SetParentAndSetActive(_createButton.transform.parent, parent);
    }
}
}
