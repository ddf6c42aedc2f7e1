/*
 * Runs one page of the card unlock screen. Init fills the texts, resets the label fades and spawns
 * one hidden flashy card per unlock, grouped under pivots by card. The labels then fade in one
 * after another, and once the second finishes, the queued cards flash into view one at a time. In
 * normal mode each card click flies that card to its thumbnail, and the last click ends the page.
 * In upgrade mode cards ignore clicks; a click on the page itself despawns them and ends it.
 */
using System;
using System.Collections.Generic;
using Impeller;
using UnityEngine;

public class IroncladWar_UnlockPageWidget : MonoBehaviour
{

    public UILabel Title;
    public UILabel Description;
    public UILabel flashInstruction;
    public GameObject[] Labels;
    /// <summary>
    /// Counts cards not yet clicked; OnCardClick ends the page when it reaches zero.
    /// </summary>
    private int _unlockCount;
    private int _labelsIndex;

    private IroncladWar.IW_CardUnlockWidget.UnlockPageSpec Settings;
    private Action onPageComplete;
    private IroncladWar.IW_CardUnlockWidget cardUnlockWidget;

    /// <summary>
    /// Stacks read by ComposeCardArea, which marks the top entry of each one.
    /// </summary>
    private List<Stack<IroncladWar.IroncladWar_FlashyCardWidget>> Unlocks =
        new List<Stack<IroncladWar.IroncladWar_FlashyCardWidget>>(2);

    public UITable Table;
    public Transform[] Pivots;
    public float cardTweenTime = 0.3f;
    public float cardTweenUpTime = 0.2f;
    public float cardTweenUpDist = 70;
    public LeanTweenType cardTweenType = LeanTweenType.easeInOutSine;
    /// <summary>
    /// Cards waiting to be revealed: Init fills the queue and FlashyCardWidgetsTweenAlphaFun drains
    /// it.
    /// </summary>
    private Queue<IroncladWar.IroncladWar_FlashyCardWidget> _flashyCardWidgets = new Queue<IroncladWar.IroncladWar_FlashyCardWidget>();
    /// <summary>
    /// Half-transparent white, the starting colour of each card's flash sprite.
    /// </summary>
    private Color _color = new Color(1, 1, 1, 0.5f);

    /// <summary>
    /// 标签依次显示的淡入淡出动画
    /// </summary>
    private void LabelTweenAlphaFun()
    {
        // Each label fade starts the next one when it finishes, so labels play strictly in array
        // order.
        if (_labelsIndex < Labels.Length)
        {
            var tween = Labels[_labelsIndex].GetComponent<TweenAlpha>();
            // EventDelegate.Add skips a callback that the list already holds, and this one reads
            // only fields, so every Init finds it there and each label tween keeps one callback.
            EventDelegate.Add(tween.onFinished, () =>
                                                {
                                                    // The field is read when the tween ends: after the
                                                    // second label finishes, _labelsIndex is 2, so cards
                                                    // start flashing while the third label fades in.
                                                    if (_labelsIndex == 2)
                                                    {
                                                        FlashyCardWidgetsTweenAlphaFun(_flashyCardWidgets, Table, null);
                                                    }
                                                    LabelTweenAlphaFun();
                                                });
            _labelsIndex++;
            tween.PlayForward();
        }
        else
        {
            // After the last label, the flash instruction replaces Labels[4], so Labels needs at
            // least five entries.
            flashInstruction.gameObject.SetActive(true);
            Labels[4].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 依次播放快闪卡片的动画，完成后执行 Action
    /// </summary>
    public void FlashyCardWidgetsTweenAlphaFun(Queue<IroncladWar.IroncladWar_FlashyCardWidget> flashyCardWidgets, UITable table, Action action)
    {

        // Each call handles one card and recurses from the fade-out callback, taking 0.3 s per
        // card: three cards take 0.9 s in all.
        if (flashyCardWidgets.Count > 0)
        {
            var flashyCardWidget = flashyCardWidgets.Dequeue();
            flashyCardWidget.gameObject.SetActive(true);
            table.Reposition();
            var flashy = flashyCardWidget.Flashy.GetComponent<SpriteRenderer>();
            flashy.color = _color;

            Sounds.UI.Card.Unlock.Play(default(Impeller.Vector3));
            LeanTween
                .alpha(flashyCardWidget.Flashy, 1, 0.15f)
                .setEase(LeanTweenType.easeInQuad)
                .onComplete = () =>
                              {
                                  LeanTween.alpha(flashyCardWidget.Flashy, 0, 0.15f)
                                    .setEase(LeanTweenType.easeOutQuad)
                                    .onComplete = () =>
                                                  {
                                                      FlashyCardWidgetsTweenAlphaFun(flashyCardWidgets, table, action);
                                                  };
                              };
        }
        else if (action != null)
        {
            // The action runs once, after the queue is empty; a null action simply ends the chain.
            action();
        }
    }

    /// <summary>
    /// 创建快闪卡片实例
    /// </summary>
    public IroncladWar.IroncladWar_FlashyCardWidget CreateFlashyCard(Transform parent, ref float height, ref int depth, Queue<IroncladWar.IroncladWar_FlashyCardWidget> flashyCardWidgets)
    {
        var template = IroncladWar.IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar.IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar.IroncladWar_GlobalConfig.ResourceKey.UI_FlashyCard);
        var spawned = Utility.Spawn(IroncladWar.IW_GameConstants._uiTmpPoolName, template, parent);
        var localPos = spawned.localPosition;
        localPos.y += height;
        spawned.localPosition = localPos;
        // Three cards under one pivot sit at offsets 0, -20 and -40.
        height = height - 20;
        depth = depth + 1;
        var component = spawned.GetComponent<IroncladWar.IroncladWar_FlashyCardWidget>();
        flashyCardWidgets.Enqueue(component);
        return component;
    }

    /// <summary>
    /// Can be called again for a new page, because the label tweens, card queue, counters and page
    /// click handler are all reset here.
    /// </summary>
    public void Init(IroncladWar.IW_CardUnlockWidget.UnlockPageSpec settings,
                     Action onPageComplete, IroncladWar.IW_CardUnlockWidget cardUnlockWidget)
    {
        _unlockCount = 0;
        Settings = settings;
        Title.text = settings.Title;
        Description.text = settings.Description;
        this.onPageComplete = onPageComplete;
        this.cardUnlockWidget = cardUnlockWidget;

        // 标签动画重置 等待开始播放
        for (int i = 0; i < Labels.Length; i++)
        {
            var gameObject = Labels[i];
            var tween = gameObject.GetComponent<TweenAlpha>();
            tween.ResetToBeginning();
        }
        _labelsIndex = 0;
        // The label chain can start before the queue is filled, because cards only begin flashing
        // from a tween-finished callback, after Init has returned.
        LabelTweenAlphaFun();
        ComposeCardArea();

        IroncladWar.IW_CardType current = null;
        var unlocks = Settings.Unlocks;
        int pivotIndex = -1;
        float height = 0;
        int depth = 0;
        _flashyCardWidgets.Clear();
        flashInstruction.gameObject.SetActive(false);
        Labels[4].gameObject.SetActive(true);
        for (int i = 0; i < unlocks.Length; i++)
        {
            var unlock = unlocks[i];

            // Consecutive unlocks of the same card share a pivot. A new card moves to the next
            // pivot and restarts the height offset, so Pivots must cover every run of distinct
            // cards.
            if (unlock.Card != current)
            {
                // Depth rises here and again in CreateFlashyCard: two unlocks of card A and then
                // one of B get depths 2, 3 and 5.
                depth++;
                // reset extra height
                height = 0;
                // pivot between card unlock and card upgrade
                pivotIndex++;
                current = unlock.Card;
            }
            var lambdaSafeCardAndID = unlock;

            var widget = CreateFlashyCard(Pivots[pivotIndex], ref height, ref depth, _flashyCardWidgets);
            var card = widget.transform;
            // The click handler captures this card's transform and the unlock's Num, which
            // OnCardClick uses as the thumbnail index.
            widget.Init(lambdaSafeCardAndID.Card, () => OnCardClick(card, lambdaSafeCardAndID.Num), depth);
            widget.gameObject.SetActive(false);
            _unlockCount++;
        }

        // clear old listeners!
        UIEventListener.Get(gameObject).onClick = null;

        // attach click to self, despawn cards and complete page
        if (settings.UpgradeMode)
        {
            // Only upgrade mode completes through a click on the page; normal mode completes from
            // OnCardClick.
            UIEventListener.Get(gameObject).onClick = (go) =>
                                                        {
                                                            for (int i = 0; i < Pivots.Length; i++)
                                                            {
                                                                Utility.DespawnChildren(IroncladWar.IW_GameConstants._uiTmpPoolName, Pivots[i]);
                                                            }
                                                            this.onPageComplete();
                                                        };
        }
    }

    /// <summary>
    /// 将卡片以过渡动画移到对应的缩略图位置
    /// </summary>
    private void OnCardClick(Transform card, int id)
    {
        // In upgrade mode cards stay where they are, and the page click ends the page instead.
        if (Settings.UpgradeMode)
        {
            return;
        }
        Sounds.UI.PaperShuffle.All.PlayRandom();

        var thumbnail = IroncladWar.IW_Creator.Instance().LobbyWidget.CardUnlockWidget.UnlockCardHandles[id];
        var thumbnailPos = thumbnail.localPosition;
        var cardPos = card.localPosition;
        card.parent = thumbnail.parent;
        var cardGo = card.gameObject;

        // The card first rises cardTweenUpDist above the higher of the two points, then drops onto
        // the thumbnail in the remaining time: with the defaults, 0.2 s up and 0.1 s down.
        var maxY = thumbnailPos.y > cardPos.y ? thumbnailPos.y : cardPos.y;
        LeanTween.moveLocalX(cardGo, thumbnailPos.x, cardTweenTime).setEase(cardTweenType);

        LeanTween.moveLocalY(cardGo, maxY + cardTweenUpDist, cardTweenUpTime).setEase(cardTweenType).onComplete = () =>
                                                                                                                  {
                                                                                                                      LeanTween.moveLocalY(cardGo, thumbnailPos.y, cardTweenTime - cardTweenUpTime).setEase(cardTweenType).onComplete = () =>
                                                                                                                                                                                                                  {
                                                                                                                                                                                                                      card.GetComponent<IroncladWar.IroncladWar_FlashyCardWidget>().CardWidget.ResetDepth();
                                                                                                                                                                                                                  };
                                                                                                                  };

        LeanTween.scale(cardGo, cardUnlockWidget.cardScale, cardTweenTime).setEase(cardTweenType);
        // Each card counts once: its widget drops its click handler after the first click.
        _unlockCount--;

        // Once the last card has been clicked, the labels are frozen by disabling their tweens and
        // the page completes.
        if (_unlockCount == 0)
        {

            // 标签彻底静态显示
            for (int i = 0; i < Labels.Length; i++)
            {
                var tweenAlpha = Labels[i].GetComponent<TweenAlpha>();
                tweenAlpha.enabled = false;
            }
            onPageComplete.Invoke();
        }
    }

    /// <summary>
    /// 为每组最上面的卡片启用连锁卡片预览
    /// </summary>
    private void ComposeCardArea()
    {
        bool first = true;
        foreach (var left in Unlocks)
        {
            if (first && Settings.UpgradeMode)
            {
                first = false;
            }

            // Empty stacks are skipped. The top card of each stack gets the chain previewer, and
            // in normal mode it also has IsEnabled set.
            if (left.Count > 0)
            {
                left.Peek().EnableChainCardPreviewer = true;

                // 非升级模式下启用卡片
                if (!Settings.UpgradeMode)
                {
                    left.Peek().IsEnabled = true;
                }
            }
        }
    }
}
