/*
 * Builds a card view for an IW_CardType and layers it with NGUI depth. Both Init overloads record
 * the size, Reset the widget to a blank state, let the card type fill the widget through GetScene,
 * then call SetDepth. Depth is banded: SetDepth adds times * multiplier to every child widget and
 * ResetDepth strips it with a modulo, so cards given different times draw in separate bands.
 */
using UnityEngine;
using System;

using PathologicalGames;

namespace IroncladWar
{
    public class IroncladWar_CardWidget : MonoBehaviour
    {
        /// <summary>
        /// Band width; base depths must stay in 0..49 for ResetDepth to recover them. Example: base
        /// 7 with times 3 becomes 157, and 157 % 50 gives 7 back.
        /// </summary>
        public const int multiplier = 50;
        public UISprite _faction;
        public UILabel _cost;
        public UILabel _cardSuit;
        public UISprite _uiHand;
        public UILabel _uiHandLabel;
        public GameObject _chainButton;
        public IroncladWar_CardDetail _tactic;
        public IroncladWar_CardDetail _chassis;
        public IroncladWar_CardDetail _part;
        public IroncladWar_CardDetail _infantry;
        public bool cardHasUsed = false;
        public bool CannotSetDepth = false;
        CardSize _cardSize;

        public Transform[ ] FramePivots;

        public IW_CardType CardType;
        private IroncladWar_HandOfCardsWidget _handOfCardsWidget;

        private UIWidget[ ] _uiWidgets = new UIWidget[0];
        /// <summary>
        /// Works on the widgets cached by the last SetDepth; before any SetDepth the array is
        /// empty, so only the hand sprite and label are changed.
        /// </summary>
        public void ResetDepth( )
        {
            for ( int i = 0; i < _uiWidgets.Length; i++ )
            {
                var each = _uiWidgets[ i ];
                each.depth = each.depth % multiplier;
            }
            // For fromGod cards the hand sprite and label are left alone, matching SetDepth.
            if ( _cardSize == CardSize.fromGod )
            {
                return;
            }
            var uihandwidget = _uiHand.GetComponent<UIWidget>( );
            uihandwidget.depth = uihandwidget.depth % multiplier;
            _uiHandLabel.depth = _uiHandLabel.depth % multiplier;
        }

        public void SetDepth( int times )
        {
            // The old band is stripped before the new one is added, so repeated calls do not stack
            // offsets; the child list, inactive children included, is read again so widgets
            // present now get the band.
            var depth = times * multiplier;
            ResetDepth( );
            _uiWidgets = GetComponentsInChildren<UIWidget>( true );
            for ( int i = 0; i < _uiWidgets.Length; i++ )
            {
                var each = _uiWidgets[ i ];
                each.depth = each.depth + depth;
            }
            if ( _cardSize == CardSize.fromGod )
            {
                return;
            }
            var uihandwidget = _uiHand.GetComponent<UIWidget>( );
            uihandwidget.depth = uihandwidget.depth + depth;
            _uiHandLabel.depth = _uiHandLabel.depth + depth;
        }

        public void Init( IW_CardType cardType, CardSize cardSize, Int32 times = 0 )
        {
            _cardSize = cardSize;
            Reset( );
            this.CardType = cardType;
            cardType.GetScene( cardSize, this );
            SetDepth( times );
        }

        public void Init( IW_CardType cardType, CardSize cardSize, TeamChoice team, bool showUpgradeBar, bool isChainCard, bool swappedStorySprite,IroncladWar_HandOfCardsWidget handOfCardsWidget,IroncladWar_HandOfCardsWidget.CardSlot cardSlot, Int32 times = 0 )
        {
            // Size is set before Reset so Reset and SetDetailActive see this call's size.
            this._cardSize = cardSize;
            this._handOfCardsWidget = handOfCardsWidget;
            Reset( );
            this.CardType = cardType;
            cardType.GetScene( cardSize,  team, showUpgradeBar, isChainCard, swappedStorySprite,this);
            SetDepth( times );
        }

        private void Reset( )
        {
            UIEventListener.Get(gameObject).onDoubleClick  = null;
            cardHasUsed = false;

            // Turning the object off and on again runs OnDisable and OnEnable on the card and its
            // active children, resetting their state.
            gameObject.SetActive( false );
            gameObject.SetActive( true );
            
            SetDetailActive( false );
            _cost.color = Color.white;

            // _infantry is null-checked but _part is not, so every card prefab must assign _part.
            if ( _infantry && _infantry.rangePivot && _infantry.rangePivot.childCount > 0 )
            {
                DespawnRange(_infantry.rangePivot);
            }
            if ( _part.rangePivot && _part.rangePivot.childCount > 0 )
            {
                DespawnRange(_part.rangePivot);
            }

            if ( _uiHand )
            {
                _uiHand.spriteName = IW_GameConstants._emptySpriteName;
                _uiHand.gameObject.SetActive( false );
            }
            if( _cardSize == CardSize.fromGod )
                return;
        }

        private void SetDetailActive( bool active )
        {
            if ( _chassis )
            {
                _chassis.gameObject.SetActive( active );
            }
            _part.gameObject.SetActive( active );
            if ( _infantry )
            {
                _infantry.gameObject.SetActive( active );
            }
            if( _cardSize == CardSize.fromGod )
                return;
            _tactic.gameObject.SetActive( active );
        }

        private void DespawnRange( Transform rangeTrans )
        {
            SpawnPool pool = PoolManager.Pools[ IW_GameConstants._uiPersistPoolName ];

            // Each despawn moves the child under the pool's transform, which lowers childCount, so
            // taking child 0 over and over empties the pivot.
            while ( rangeTrans.childCount > 0 )
            {
                pool.Despawn( rangeTrans.GetChild( 0 ), pool.transform );
            }
        }
    }
}
