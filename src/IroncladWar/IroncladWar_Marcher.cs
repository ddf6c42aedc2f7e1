/*
 * Drives the on-screen body of one battlefield unit: its sprites and sorting, its HUD (health
 * pips, victory coins, stop/go icon, status icons, attack-range overlay), its deploy and move
 * tweens, its equipment parts and animator playback, and the tutorial hints and guide steps tied
 * to its moves. Awake caches child pivots once per instance, and Init is the per-spawn entry
 * point: it calls Reset to clear the previous spawn's parts and HUD, works out ownership and
 * facing, rebuilds the HUD and starts a deploy animation. Update refreshes the attack-range
 * overlay, pins locked HUD pivots and redraws status icons when they change. Move(Index2) adds
 * guide and mission callbacks before delegating to Move(Vector3), which chooses the animation and
 * tween from the move flags. Sorting orders all derive from the current square, so setting Square
 * re-sorts every sprite, and entity must be set by Init before that happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Impeller;
using DG.Tweening;
using UnityEngine;
using Utility = Impeller.Utility;
using PathologicalGames;

using Random = UnityEngine.Random;
using Sprite = UnityEngine.Sprite;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar
{
/// <summary>
/// One instance per unit, returned to the marcher pool by Despawn and reused, which is why Init
/// starts by clearing everything left from the previous use.
/// </summary>
public class IroncladWar_Marcher : MonoBehaviour
{
    /// <summary>
    /// Records which click hint is showing, so StopGoToggled removes it only when the player's
    /// toggle matches it: a StopHint goes on Stop and a ContinueHint on Go.
    /// </summary>
    public enum HintType{
        StopHint,
        ContinueHint
    }
    public const float messageDistY = 5.0f;
    /// <summary>
    /// When assigned, click and timed hints are parented here instead of to the marcher's own
    /// transform; TrySpawnVictoryHint always uses the marcher's transform.
    /// </summary>
    [SerializeField]
    private Transform HintPivot;
    /// <summary>
    /// At most one click hint exists per marcher because SpawnClickHint despawns the old one first;
    /// Update also treats null as "not shown yet" so it spawns a hint only once per square.
    /// </summary>
    public Transform _clickHintTrans;
    /// <summary>
    /// Holds the latest non-click hint; the timed despawn in SpawnNotClickHint clears it only when
    /// it still points at the hint being removed.
    /// </summary>
    public Transform _noClickHintTrans;
    public HintType hintType;
    public SpriteRenderer MarcherSpriteRenderer;
    /// <summary>
    /// Renderer.material returns a per-renderer material instance, so emission set in EmissionOrNot
    /// tints only this marcher.
    /// </summary>
    private Material _marcherMaterial;
    private Transform _headPivot;
    private Material _headMaterial;
    private Transform _armPivot;
    private Material _armMaterial;
    private Transform _hitPivot;
    private Transform _statusPivot;
    private Transform _stopGoPivot;
    private SpriteRenderer _stopGoSpriteRenderer;
    private Transform _healthPivot;
    private SpriteRenderer[] _healthSpriteRenderers;
    /// <summary>
    /// Vector3.zero means no position has been recorded; LoadStopGo restores the health pivot only
    /// when this is non-zero.
    /// </summary>
    private Vector3 _healthPivotOriginalLocalPostion = Vector3.zero;
    private Transform _victoryCoinPivot;
    private SpriteRenderer[] _victoryCoinSpriteRenderers;
    /// <summary>
    /// Horizontal spacing between victory coins in the pivot's local units; for example three coins
    /// facing right sit at x = 0, -13 and -26.
    /// </summary>
    private const float vpDistance = -13f;
    private SpriteRenderer _lightSpriteRenderer;
    private Transform _shadow;
    /// <summary>
    /// While a lock flag is true, Update rewrites that pivot's world Y every frame to the saved
    /// value, so the shadow or HUD element stays on the ground line while the body is tweened up
    /// and down.
    /// </summary>
    private bool _lockShadow;
    private float _lockShadowPositionY;
    private bool _lockStopGo;
    private float _lockStopGoPositionY;
    private bool _lockHealth;
    private float _lockHealthPositionY;
    private bool _lockVictoryCoin;
    private float _vplockVictoryCoinPosisionY;
    [SerializeField]
    private Sprite _popUpInitSprite;
    /// <summary>
    /// Extra vertical gap added between stacked status icons, on top of each sprite's own height.
    /// </summary>
    private const int statusDist = 2;
    /// <summary>
    /// State starts as Deploying; Init sets Normal only when the deploy animation is skipped.
    /// </summary>
    private enum AnimState
    {
        Normal,
        Deploying,
        Detatched,
    }

    public Vector3 HitPosition => _hitPivot.position;
    public Vector3 VictoryCoinPosition => _victoryCoinPivot.position;

    /// <summary>
    /// Backing field for Square; sorting orders and status icon orders are computed from it.
    /// </summary>
    private Index2 square;
    /// <summary>
    /// Setting Square re-sorts every sprite at once, and the setter reads entity, so it must only
    /// be used after Init has assigned entity.
    /// </summary>
    public Index2 Square
    {
        get { return(square); }
        set { square = value; UpdateAllSpritesSortingOrder(); }
    }

    /// <summary>
    /// True for right-team units; the guide and mission checks test !FacesLeft to act only on the
    /// left-team marcher.
    /// </summary>
    public bool FacesLeft { get; private set; }

    private IW_Entity entity;
    private Animator animator;
    private AnimState State = AnimState.Deploying;
    /// <summary>
    /// Hotspot to the part object spawned from the parts pool; the head lives under Secondary, and
    /// UnEquip and Reset return entries to the pool and remove them.
    /// </summary>
    private Dictionary<HotspotID, GameObject> equipments = new Dictionary<HotspotID, GameObject>();
    [HideInInspector]
    public SpriteRenderer ShadowSpriteRenderer; // shadow isn't always available.
    [HideInInspector]
    public bool WalkOffScreen = false;
    [HideInInspector]
    public bool SetOnFired;
    /// <summary>
    /// Play checks the same burningAnimation value and sends the variant to it instead of the
    /// animators; Despawn uses a fixed 13 second fade while on fire.
    /// </summary>
    public bool IsOnFire { get { return burningAnimation.HasValue; } }
    /// <summary>
    /// Starts at -1 so the first real health value is never treated as unchanged; Init sets it to
    /// the entity's current health.
    /// </summary>
    private int lastHealth = -1;
    private Maybe<IAnimatable<Impeller.Sprite>> burningAnimation = Maybe.Nothing;
    private bool returnToDefaultVariant = true;
    private Maybe<Impeller.Sprite> overrideShadowFromPart = Maybe.Nothing;
    private GameObject _preview;
    /// <summary>
    /// Maps a body animation to the variant played on the hotspot's "Light" child animator;
    /// variants missing from this list play no light animation.
    /// </summary>
    private static readonly SortedList<AnimationVariant, AnimationVariant> LightVariants =
        new SortedList<AnimationVariant, AnimationVariant>() {
            { IW_AnimationVariants.Attack,  IW_AnimationVariants.AttackLight  },
            { IW_AnimationVariants.Attack2, IW_AnimationVariants.Attack2Light },
            { IW_AnimationVariants.Deploy,  IW_AnimationVariants.DeployLight  },
            { IW_AnimationVariants.Walk,    IW_AnimationVariants.WalkLight    },
            { IW_AnimationVariants.Walk2,   IW_AnimationVariants.Walk2Light   },
            { IW_AnimationVariants.Ascend,  IW_AnimationVariants.AscendLight  },
            { IW_AnimationVariants.Descend, IW_AnimationVariants.DescendLight },
            { IW_AnimationVariants.Armored, IW_AnimationVariants.ArmoredLight }
        };
    private IW_BattlefieldMirror battlefield;
    private IW_Population Population;
    private Vector3 startPos;
    public IW_CardType PrimaryCard;
    private float nextFidgetTime = 0f;
    private float lastUpdateTime = 0f;
    private bool freezeAnim = false;
    private bool removePrimaryEquipAfterAnimation = false;
    public bool GuideMarcher = false;
    /// <summary>
    /// Keeps a reference to the entity without holding it strongly, so it does not keep the entity
    /// reachable by itself.
    /// </summary>
    private System.WeakReference attachedEntity;
    private RelativeOwnership ownership;
    /// <summary>
    /// The previous frame's status effects; DrawStatusIcons compares against it, and it starts
    /// empty so the first non-empty set of effects triggers a draw.
    /// </summary>
    private StatusEffect[] _lastFrameStatusEffects = new StatusEffect[]{ };
    private bool _hideStopGo;
    private SpriteRenderer _attackRangeSpriteRenderer;
    private bool isHovered = false;
    public IroncladWar_CardNotificationWidget cardNotification;
    /// <summary>
    /// Counts moves of the tutorial unit during the current guide step; the guide branches in Move
    /// fire on the first or second move, and the action resets it to zero.
    /// </summary>
    private int _guideMoveCount = 0;
    private IroncladWar_GuideWidget _guideWidget;
    private IroncladWar_LobbyWidget _lobbyWidget;
    private IroncladWar_GlobalConfig _globalConfig;

    public RelativeOwnership Ownership
    {
        get { return ownership; }
    }

    /// <summary>
    /// Runs once per pooled instance and caches children by name; Light and Shadow may be missing
    /// and are null-checked, while the HUD pivots are looked up unconditionally.
    /// </summary>
    void Awake()
    {
        // This runs before _hitPivot is assigned below, so the null check inside FakeAwake passes
        // and the head pivot is looked up on the first call.
        FakeAwake();
        MarcherSpriteRenderer = GetComponent<SpriteRenderer>();
        _marcherMaterial = MarcherSpriteRenderer.material;
        _hitPivot = transform.Find("HitPivot");
        _statusPivot = transform.Find("StatusPivot");
        _stopGoPivot = transform.Find("StopGoPivot");
        _healthPivot = transform.Find("HealthPivot");
        _victoryCoinPivot = transform.Find("VPPivot");

        Transform lightTrans = transform.Find("Light");
        if (lightTrans != null) {
            _lightSpriteRenderer = lightTrans.GetComponent<SpriteRenderer>();
        }

        _shadow = transform.Find("Shadow");
        if (_shadow) {
            ShadowSpriteRenderer = _shadow.GetComponent<SpriteRenderer>();
        }

        animator = GetComponent<Animator>();

        // A widget assigned in the inspector is reused; otherwise a child object is created and
        // the widget is added to it, and either way it is initialised with this marcher's sprite
        // height in world units.
        if (cardNotification == null)
        {
            GameObject go = Utility.NewGameObject("CardNotificationWidget", transform);
            cardNotification = go.AddComponent<IroncladWar_CardNotificationWidget>();
        }
        cardNotification.Init(this, MarcherSpriteRenderer.bounds.size.y);
    }

    /// <summary>
    /// Finds the head pivot ("Secondary") and the arm pivot ("Primary") by child name;
    /// CreateIdleFrame also calls it so those pivots are available when building static frames.
    /// </summary>
    private void FakeAwake()
    {
        if (_hitPivot == null) {
            _headPivot = transform.Find("Secondary");
        }

        if (_armPivot == null) {
            _armPivot = transform.Find("Primary");
        }
    }

    /// <summary>
    /// Changes only the world-space Y, leaving X and Z where any running tween put them.
    /// </summary>
    private void SetPositionY(Transform trans, float y){
        Vector3 pos = trans.position;
        pos.y = y;
        trans.position = pos;
    }
 
    /// <summary>
    /// Each frame it runs tutorial hint checks, spawns a missing head, pins locked pivots,
    /// refreshes the attack-range overlay and redraws status icons.
    /// </summary>
    void Update()
    {
		var battlefieldMirror = IW_Creator.Instance().BattlefieldWidget.BattlefieldMirror;
        // This applies only in the ThirdTutorial mission, to a left-team marcher that has been
        // told to stop.
        if(battlefieldMirror.Mission==IW_MissionTypes.ThirdTutorial && !FacesLeft && entity.MarcherAspect.Control == StopOrGo.Stop)
        {
            // Right-team objects still carrying the heavy wreckage card; the query is deferred, so
            // each Count() below re-runs it against the current battlefield.
            var clist = battlefieldMirror.Things.Where(x=>x.Marcher.MarcherAspect.Team==TeamChoice.RightTeam).Where(x=>x.Marcher.Marcher.PrimaryCard == IW_CardTypes.PropHeavyWreckage);
			if(clist.Count() == 1) // 如果左侧还有残骸, 右侧机甲会在第2格出现"点击蓝图2"的提醒.
            {
                // The >= comparison depends on the guide enum being declared in tutorial order;
                // the continue hint appears at square 2 once the guide has reached Guide29.
                if(this.Square.I==2 && _clickHintTrans==null && _guideWidget.CurrentGuide >= IroncladWar_GuideWidget.GuideName.Guide29SelectCarbineMusketTarget)
                {
                    SpawnClickHint("敌人已消灭！","点击让我前进");
                    hintType = HintType.ContinueHint;
                }
            }
            // With no wreckage left the continue hint moves to square 5 instead, and the null
            // check stops it from being spawned again on every frame.
            if(clist.Count() == 0)  
            {
               if(this.Square.I == 5 && _clickHintTrans==null)
                {
                    SpawnClickHint("敌人已消灭！","点击让我前进");
                    hintType = HintType.ContinueHint;
                }
            }
        }
        // A head pivot with no child is filled with the card's head part, for example after
        // UnEquip returned the Secondary part to the pool; the new part is registered under
        // Secondary and drawn on the head layer.
        if (_headPivot != null && _headPivot.childCount == 0)
        {
            Transform headPrefab = _globalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Part, PrimaryCard.Marcher.Head);
            Transform instance = Utility.Spawn(IW_GameConstants._partsPoolName, headPrefab, _headPivot);
            _headMaterial = instance.GetComponent<SpriteRenderer>().material;
            equipments.Add(HotspotID.Secondary, instance.gameObject);
            SetSpriteSortingOrder(OrderInSquare.MarcherHead, square, instance.GetComponent<SpriteRenderer>());
        }

        // These run after any tween has moved the parent this frame, putting each locked pivot
        // back on its saved Y.
        if (_lockShadow && _shadow)
        {
            SetPositionY(_shadow, _lockShadowPositionY);
        }
        if (_lockStopGo && _stopGoPivot)
        {
            SetPositionY(_stopGoPivot, _lockStopGoPositionY);
        }
        if (_lockHealth && _healthPivot)
        {
            SetPositionY(_healthPivot, _lockHealthPositionY);
        }
        if (_lockVictoryCoin && _victoryCoinPivot)
        {
            SetPositionY(_victoryCoinPivot, _vplockVictoryCoinPosisionY);
        }

        // The overlay exists only for units with a primary weapon; while the battle is paused it
        // is left exactly as it was last drawn.
        if (entity.MarcherAspect.Equipment.ContainsKey(EquipmentSlot.Primary))
        {
            if (!battlefield.Paused)
            {
	            IW_EquipmentState es = entity.MarcherAspect.Equipment[EquipmentSlot.Primary];
	            IW_AttackRange attackRange = es.Card.Equipment.Range;
                int damage = entity.MarcherAspect.EffectiveDamage;
                // Created lazily once and parented to the marcher, then kept; Reset and the
                // unequipped branch only clear its sprite.
                if (!_attackRangeSpriteRenderer)
                {
                    Transform prefab = _globalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_U2DSpriteRenderer);
                    Transform instance = Utility.Spawn(IW_GameConstants._uiPersistPoolName, prefab ,transform);
                    _attackRangeSpriteRenderer = instance.GetComponent<SpriteRenderer>();
                    Color color = _attackRangeSpriteRenderer.color;
                    color.a = 1f;
                    _attackRangeSpriteRenderer.color = color;
                    _attackRangeSpriteRenderer.sortingLayerName = SortingLayer.Ranges.ToString();
                }

                // Sprite choice: Reloading while reload turns are still displayed, otherwise
                // Normal for weapons that hit enemies and Buff for those that hit friends.
                if(es.ReloadTurnsRemainingDisplayed>0)
                {
                    _attackRangeSpriteRenderer.sprite = attackRange.Sprites.Reloading;
                }
                else if(!es.Card.Equipment.AttacksFriendsNotEnemies)
                {
                    _attackRangeSpriteRenderer.sprite = attackRange.Sprites.Normal;
                }
                else
                {
                    _attackRangeSpriteRenderer.sprite = attackRange.Sprites.Buff;
                }

                // Owned and friendly ranges are white and enemy ranges black; the black overlay
                // gets a higher alpha.
                Color spriteColor = Color.white;
                if (ownership != RelativeOwnership.Owned)
                {
                    spriteColor = ownership == RelativeOwnership.Friend ? Color.white : Color.black;
                }

                // Unhovered alpha grows with damage; for example damage 3 gives 0.15 + 0.15 =
                // 0.30, and on an enemy 0.30 + 0.15 = 0.45, while hovering fixes the base at 0.5.
                float alpha = !isHovered ? (0.15f + 0.05f * Math.Abs(damage)) : (0.5f);

                if (spriteColor == Color.black)
                {
                    alpha += 0.15f;
                }

                spriteColor.a = alpha;
                _attackRangeSpriteRenderer.color = spriteColor;
            }
        }
        else
        {
            // Without a primary weapon the renderer is kept but shows nothing.
            if (_attackRangeSpriteRenderer)
            {
                _attackRangeSpriteRenderer.sprite = null;
            }
        }

        // DrawStatusIcons returns early when the effects match the last frame, so this per-frame
        // call only rebuilds icons when they change.
        DrawStatusIcons(square);
    }

    /// <summary>
    /// Safe to call repeatedly; the field is cleared so Update and SpawnClickHint see that no click
    /// hint is shown.
    /// </summary>
    public void DespawnClickHint()
    {
        if (_clickHintTrans != null)
        {
            Utility.Despawn(IW_GameConstants._uiPersistPoolName, _clickHintTrans);
            _clickHintTrans = null;
        }
    }

    /// <summary>
    /// Only for a left-team Ironclad unit with positive effective victory; the bubble has no text
    /// set and no timer, so it stays until DespawnNoClickHint or Reset.
    /// </summary>
    public bool TrySpawnVictoryHint()
    {
        if (FacesLeft  || PrimaryCard.Suit != CardSuit.Ironclad || entity.MarcherAspect.EffectiveVictory <= 0) {
            return false;
        }

        Transform trans = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.NoClickHint);
        Transform parent = transform;
        _noClickHintTrans = Utility.Spawn(IW_GameConstants._uiPersistPoolName, trans, parent);
        var hint = _noClickHintTrans.GetComponent<IroncladWar_MarcherHint>();
        var dialogTrans = hint.DialogPivot;
        // The dialog starts at zero scale and LeanTween grows it to full size with the time and
        // ease set on the hint prefab, giving a pop-in.
        dialogTrans.localScale = Vector3.zero;
        LeanTween.scale(dialogTrans.gameObject, Vector3.one, hint.BubbleTwnScaleTime).setEase(hint.BubbleTwnScaleType);
        return true;
    }

    public void DespawnNoClickHint()
    {
        if (_noClickHintTrans != null)
        {
            Utility.Despawn(IW_GameConstants._uiPersistPoolName, _noClickHintTrans);
            _noClickHintTrans = null;
        }
    }
       

    /// <summary>
    /// Only the left-team marcher shows this hint, with the card name placed inside the message.
    /// </summary>
    public void SpawnNotEquipSameHint(string cardName){
        if (FacesLeft) {
            return;
        }
        string info = "我已经有【" + cardName + "】了\n请给【其他机甲】装备！";
        SpawnNotClickHint(info, IroncladWar_GlobalConfig.ResourceKey.NotEquipSameHint);
    }
        
    /// <summary>
    /// The message wording depends on the control that was refused: Go gives the "cannot advance"
    /// text and Stop the "cannot pause" text.
    /// </summary>
    public void SpawnNotControlledSameHint(StopOrGo control){
        if (FacesLeft) {
            return;
        }
        string controlStr = control == StopOrGo.Go ? "暂时【不能前进】" : "现在【不能暂停】";
        string info = "我在新手引导中\n" + controlStr;
        SpawnNotClickHint(info, IroncladWar_GlobalConfig.ResourceKey.NotControlledHint);
    }

    /// <summary>
    /// Spawns the bubble chosen by resourceKey, sets its first text line and pops it in; unlike
    /// click hints it removes itself after the prefab's ShowTime.
    /// </summary>
    public void SpawnNotClickHint(string msg, IroncladWar_GlobalConfig.ResourceKey resourceKey){
        Transform trans = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, resourceKey);
        Transform parent = transform;
        if(HintPivot!=null){
            parent = HintPivot;
        }
        _noClickHintTrans = Utility.Spawn(IW_GameConstants._uiPersistPoolName, trans, parent);
        IroncladWar_MarcherHint hint = _noClickHintTrans.GetComponent<IroncladWar_MarcherHint>();
        var dialogTrans = hint.DialogPivot;
        dialogTrans.localScale = Vector3.zero;
        hint.Text1.text = msg;
        LeanTween.scale(dialogTrans.gameObject, Vector3.one, hint.BubbleTwnScaleTime).setEase(hint.BubbleTwnScaleType);
        Transform transToDespawn = _noClickHintTrans;
        // The closure holds its own copy of the transform, so a later hint that overwrites
        // _noClickHintTrans does not stop this one from being despawned after ShowTime.
        // _noClickHintTrans is cleared here when it still points at this hint.
        LeanTween.delayedCall(hint.ShowTime, () => {
            if (transToDespawn != null)
            {
                if (_noClickHintTrans == transToDespawn)
                {
                    _noClickHintTrans = null;
                }
                Utility.Despawn(IW_GameConstants._uiPersistPoolName, transToDespawn);
                transToDespawn = null;
            }
        });
    }

    /// <summary>
    /// Recomputes sorting for the body, every equipped part with its Light child, the health pips,
    /// the victory coins and the stop/go icon, all from the current square.
    /// </summary>
    public void UpdateAllSpritesSortingOrder()
    {
        SetSpriteSortingOrder(OrderInSquare.Marchers, square, MarcherSpriteRenderer);

        foreach (var kvp in equipments) {
            GameObject child = kvp.Value;
       
        	SpriteRenderer sp = child.GetComponent<SpriteRenderer>();
            // The head (Secondary) and every part on a WarehouseSentry use the head layer; other
            // parts use the equipment layer.
            OrderInSquare order =  entity.MarcherAspect.MarcherStats == IW_CardTypes.WarehouseSentry || kvp.Key == HotspotID.Secondary ? OrderInSquare.MarcherHead : OrderInSquare.MarchersEquip;
            SetSpriteSortingOrder(order, square, sp);

            Transform tf = sp.transform;
            Transform childLight = tf.Find("Light");

            if (childLight != null) {
                SetLightSort(childLight);
            }
        }
   
        UpdateSrpitesSortingOrder(_healthSpriteRenderers);
        UpdateSrpitesSortingOrder(_victoryCoinSpriteRenderers);
        if (_stopGoSpriteRenderer != null) {
            SetSpriteSortingOrder(OrderInSquare.UIAboveUnits, square, _stopGoSpriteRenderer);
        }
    }

    /// <summary>
    /// A light whose sprite name contains the rifle attack-light flare marker is moved to the
    /// effects layer and keeps its order; any other light is sorted as an equipment light effect in
    /// this square.
    /// </summary>
    void SetLightSort(Transform lightTrans){
        SpriteRenderer spr = lightTrans.GetComponent<SpriteRenderer>();
        if(spr!=null && spr.sprite!=null && spr.sprite.name.Contains("Animations_Parts_Rifle_AttackLight_Flare"))
        {
            spr.sortingLayerName = SortingLayer.EffectsBehindForegroundArt.ToString();
        }
        else
        {
            SetSpriteSortingOrder(OrderInSquare.MarcherEquipLightEffects, square, spr);
        }
    }

    /// <summary>
    /// Does nothing for a missing or destroyed renderer. Otherwise the order is the square's base
    /// order for the layer plus increment, and the sorting layer is always set to
    /// SmallSquareObject, replacing whatever layer the renderer had.
    /// </summary>
    public static void SetSpriteSortingOrder(OrderInSquare layer, Index2 square, SpriteRenderer spriteRenderer, int increment = 0)
    {
        if (!spriteRenderer){
            return;
        }
        int order = IW_SquareOrder.GetOrder((int)layer, square) + increment;

        spriteRenderer.sortingLayerName = SortingLayer.SmallSquareObject.ToString();
        spriteRenderer.sortingOrder = order;

    }

    /// <summary>
    /// Used when no stop/go icon is drawn: it saves the health pivot's position and then moves the
    /// health pips up into the stop/go slot; it needs the stop/go pivot to exist.
    /// </summary>
    public void ChangeHealthPivotPos()
    {
        if (_stopGoPivot)
        {
            _healthPivotOriginalLocalPostion = _healthPivot.localPosition;
            _healthPivot.localPosition = _stopGoPivot.localPosition;
        }
    }

    /// <summary>
    /// Builds one pip per point of max health. Pip i sits at y = -height*(max-1-i), so with max 3
    /// and height 10 the pips are at -20, -10 and 0, and a pip is full when i &lt; currentHealth,
    /// filling from the bottom.
    /// </summary>
    public void LoadHeath(int effectiveMaxHealth, int currentHealth, bool facesLeft)
    {
        // If the max changed the old pips are returned to the pool and the array is nulled, so the
        // block below rebuilds them at the new count.
        if (_healthSpriteRenderers != null && effectiveMaxHealth != _healthSpriteRenderers.Length) {
            DespawnSpriteRenderers(ref _healthSpriteRenderers);
        }

        // Invisible building segments draw no pips, and a mismatched set was already despawned
        // above.
        if (this.PrimaryCard == IW_CardTypes.PlantationBuildingInvisibleSegment) {
            return;
        }

        Sprite empty     = _globalConfig.GetResourceSetValue<Sprite>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_HealthEmpty);
        Sprite full      = _globalConfig.GetResourceSetValue<Sprite>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_HealthFull);
        Sprite fullOther = _globalConfig.GetResourceSetValue<Sprite>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_HealthFullOther);
        Sprite sprite = empty;

        if (_healthSpriteRenderers == null)
        {
            _healthSpriteRenderers = new SpriteRenderer[effectiveMaxHealth];
            for (int i = 0; i < effectiveMaxHealth; i++)
            {
                Transform prefab = _globalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_U2DSpriteRenderer);
                Transform instance = Utility.Spawn(IW_GameConstants._uiPersistPoolName, prefab,_healthPivot);
                instance.name = "Health";
                SpriteRenderer sp = instance.GetComponent<SpriteRenderer>();
                // Alpha is forced to 1 while keeping the prefab's RGB.
                Color color = sp.color;
                color.a = 1f;
                sp.color = color;
                instance.localPosition = new Vector3(0f, -empty.bounds.size.y*(effectiveMaxHealth-1-i), 0f);
                _healthSpriteRenderers[i] = sp;
            }
            UpdateSrpitesSortingOrder(_healthSpriteRenderers);
        }

        // The sprite is reassigned on every call, so calling again with a lower currentHealth
        // empties the top pips; the right team uses the alternate full sprite.
        for (int i = 0; i < effectiveMaxHealth; i++)
        {
            sprite = empty;
            SpriteRenderer sp = _healthSpriteRenderers[i];
            if (currentHealth > i)
            {
                sprite = facesLeft ? fullOther : full;
            }
            sp.sprite = sprite;
        }
    }

    /// <summary>
    /// Each renderer gets its index added to the order, so later pips or coins draw above earlier
    /// ones where they overlap; a null array is ignored.
    /// </summary>
    public void UpdateSrpitesSortingOrder(SpriteRenderer[] spriteRenders){
        if(spriteRenders == null){
            return ;
        }
        for (int i = 0; i < spriteRenders.Length; i++){
            SetSpriteSortingOrder(OrderInSquare.UIAboveUnits, square, spriteRenders[i], i);
        }
    }

    /// <summary>
    /// Spawns effectiveVictory coins under the VP pivot; Init calls Reset first, which returns any
    /// earlier coins to the pool.
    /// </summary>
    public void LoadVictoryCoin(int effectiveVictory, bool facesLeft)
    {
        if (!_victoryCoinPivot) {
            return;
        }

        Transform prefab = _globalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_VictoryCoin);
        _victoryCoinSpriteRenderers = new SpriteRenderer[effectiveVictory];
        float factor = facesLeft ? -1f : 1f;
        for (var i = 0; i < effectiveVictory; i++)
        {
            Transform instance = Utility.Spawn(IW_GameConstants._uiPersistPoolName, prefab, _victoryCoinPivot);
            SpriteRenderer sp = instance.GetComponent<SpriteRenderer>();
            _victoryCoinSpriteRenderers[i] = sp;
            // Facing left reverses the index, so coin 0 takes the farthest slot; the x scale of -1
            // below mirrors each coin for that side.
            instance.localPosition = new Vector3(vpDistance*(facesLeft ? effectiveVictory-1-i : i), 0f, 0f);
            instance.localScale = new Vector3(factor,1,1);
        }
    }

    /// <summary>
    /// A sprite and a pivot give an icon, and the health pips go back to the recorded position
    /// under it; otherwise the pips are moved up into the stop/go slot.
    /// </summary>
    public void LoadStopGo()
    {
        Sprite sprite = GetStopGoSprite();
        if (sprite && _stopGoPivot) {
            Transform prefab = _globalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_U2DSpriteRenderer);
            Transform instance = Utility.Spawn(IW_GameConstants._uiPersistPoolName, prefab, _stopGoPivot);
            instance.name = "StopGo";
            _stopGoSpriteRenderer = instance.GetComponent<SpriteRenderer>();
            Color currentColor = _stopGoSpriteRenderer.color;
            currentColor.a = 1f;
            _stopGoSpriteRenderer.color = currentColor;
            _stopGoSpriteRenderer.sprite = sprite;
            // Init records this as the stop/go pivot position minus 15 in Y, so for a pivot at (0,
            // 40, 0) the pips end up at (0, 25, 0).
            if(_healthPivotOriginalLocalPostion!=Vector3.zero)
            {
                _healthPivot.localPosition = _healthPivotOriginalLocalPostion;
            }
        }
        else
        {
            this.ChangeHealthPivotPos();
        }
    }

    /// <summary>
    /// Owned units use the owned key; friends and enemies both use the "other" key.
    /// </summary>
    private Sprite GetStopGoSprite(IroncladWar_GlobalConfig.ResourceKey owned, IroncladWar_GlobalConfig.ResourceKey other)
    {
        var key = owned;
        if (ownership != RelativeOwnership.Owned) {
            key = other;
        }
        return _globalConfig.GetResourceSetValue<Sprite>(IroncladWar_GlobalConfig.ResourcePath.UI, key);
    }
        
    /// <summary>
    /// Returns null (no icon) when the card draws no unit UI, is an immobile enemy, or the icon is
    /// hidden; otherwise Locked, Stop or Go, checked in that order.
    /// </summary>
    private Sprite GetStopGoSprite()
    {
        bool isLeft = entity.MarcherAspect.Team == TeamChoice.LeftTeam;
    
        if (!PrimaryCard.Marcher.DrawUnitUI){
            return null;
        }
        if ((ownership == RelativeOwnership.Enemy && PrimaryCard.Marcher.Immobile) || _hideStopGo){
            return null;
        }

        // Locked covers locked control, immobile cards and cards with base speed but zero
        // effective speed, for example base 2 and effective 0; StopGoToggled refuses toggles with
        // the same test, so the two checks need to stay in sync.
        if (entity.MarcherAspect.ControlLocked || PrimaryCard.Marcher.Immobile || (PrimaryCard.Marcher.Speed > 0 && entity.MarcherAspect.EffectiveSpeed == 0)) {
            return GetStopGoSprite(IroncladWar_GlobalConfig.ResourceKey.UI_Locked, IroncladWar_GlobalConfig.ResourceKey.UI_LockedOther);
        }
        else if (entity.MarcherAspect.Control == StopOrGo.Stop || (entity.MarcherAspect.MarcherStats.Marcher.Speed == 0 && entity.MarcherAspect.EffectiveSpeed == 0)) {
            return GetStopGoSprite(IroncladWar_GlobalConfig.ResourceKey.UI_Stop, IroncladWar_GlobalConfig.ResourceKey.UI_StopOther);
        }
        else {
            return GetStopGoSprite(IroncladWar_GlobalConfig.ResourceKey.UI_Go, IroncladWar_GlobalConfig.ResourceKey.UI_GoOther);
        }
    }

    /// <summary>
    /// Only refreshes an icon that LoadStopGo created; a null sprite clears the icon but does not
    /// move the health pips.
    /// </summary>
    public void UpdateStopGo()
    {
        if (_stopGoSpriteRenderer == null) {
            return;
        }

        var sprite = GetStopGoSprite();
        _stopGoSpriteRenderer.sprite = sprite;
    }

    /// <summary>
    /// The fade time comes from the card's stats, or is 13 seconds while burning; a delay of zero
    /// or less returns the marcher to the pool at once, and otherwise LeanTween fades alpha to zero
    /// first. The notification widget is despawned right away in both cases.
    /// </summary>
    public void Despawn()
    {
        float delay = !entity.Marcher.IsOnFire ? entity.MarcherAspect.MarcherStats.Marcher.FadeOutDelay : 13f;
        if (delay <= 0f) {
            Utility.Despawn(IW_GameConstants._marcherPoolName, transform);
        }
        else {
            LeanTween.alpha(gameObject, 0f, delay).onComplete += () => {
                Utility.Despawn(IW_GameConstants._marcherPoolName, transform);
            };
        }
		cardNotification.Despawn();
    }

    /// <summary>
    /// Turns an idle frame into a placement ghost: every child renderer, inactive ones included, is
    /// tinted with the preview color and sorted as a marcher in the square, the child named Shadow
    /// is hidden, and the frame is centred on the square with the given scale.
    /// </summary>
    public static void CreatePreview(GameObject previewGo, Index2 square, Vector3 localScale)
    {
        var tf = previewGo.transform;
        var srs = tf.GetComponentsInChildren<SpriteRenderer>(true);
        foreach (var sr in srs)
        {
            if (sr.name == "Shadow") {
                sr.gameObject.SetActive(false);
            }
            SetSpriteSortingOrder(OrderInSquare.Marchers, square, sr);
            SetSpriteSortingOrder(OrderInSquare.Marchers, square, sr);
            sr.color = IW_Creator.Instance().GlobalConfig.MarcherPreviewColor;
        }
        var center = (Vector3)IW_Creator.Instance().BattlefieldWidget.GetRegionOfGridIndex(square).center;
        tf.position = center;
        tf.localScale = localScale;
    }

    /// <summary>
    /// Called for every spawn, including reuse from the pool. The order matters: Reset clears the
    /// old life, identity and ownership are set, the HUD is built, parts are spawned, Square is set
    /// so everything is sorted once, and the deploy animation starts last.
    /// </summary>
    public void Init(IW_BattlefieldMirror battlefield, IW_Population pop, IW_Entity marcher, IW_CardType cardType, TeamChoice team, bool hideStopGo, bool preventDeployAnimation, bool useAlternateDeployAnimation, bool useSwappedStorySprite, Index2 square)
    {
		GuideMarcher = false;
        _lastFrameStatusEffects = new StatusEffect[]{ };
		_guideWidget = IW_Creator.Instance().GuideWidget;
		_lobbyWidget = IW_Creator.Instance().LobbyWidget;
        _globalConfig = IW_Creator.Instance().GlobalConfig;
        // With a stop/go pivot, the health pips' home is 15 units below it; without one the
        // current local position is recorded only the first time, keeping zero as the "unset"
        // marker.
        if (_stopGoPivot != null)
        {
            _healthPivotOriginalLocalPostion = _stopGoPivot.localPosition;
            _healthPivotOriginalLocalPostion.y -= 15f;
        }
        else if(_healthPivotOriginalLocalPostion == Vector3.zero)
        {
            _healthPivotOriginalLocalPostion = _healthPivot.localPosition;
        }
        // Reset runs before the new entity is stored and only touches the previous life's hints,
        // parts and HUD renderers.
        Reset();

        this.battlefield = battlefield;
        this.entity = marcher;
        this.Population = pop;
        this.PrimaryCard = cardType;
        this.FacesLeft = team == TeamChoice.RightTeam;
        this.attachedEntity = new System.WeakReference(marcher);
        this.lastHealth = marcher.MarcherAspect.CurrentHealth;
        this.startPos = (Vector3)IW_Creator.Instance().BattlefieldWidget.GetRegionOfGridIndex(square).center;
        this._hideStopGo = hideStopGo;
        // Enemy by default; Owned if the local player owns the entity, otherwise Friend if it is
        // on the local player's team.
        this.ownership = RelativeOwnership.Enemy;
        if (battlefield.LocalPlayer.PlayerID == entity.OwnerPlayerID) {
            this.ownership = RelativeOwnership.Owned;
        }
        else if (battlefield.LocalPlayer.Team == entity.MarcherAspect.Team) {
            this.ownership = RelativeOwnership.Friend;
        }
        
        if (ShadowSpriteRenderer != null)
        {
            SetSpriteSortingOrder(OrderInSquare.MarcherShadows, square, ShadowSpriteRenderer);
        }

        if (_lightSpriteRenderer != null)
        {
            SetSpriteSortingOrder(OrderInSquare.Marchers, square, _lightSpriteRenderer);
        }

        // The suit picks the resource path for the animation prefab; only that prefab's localScale
        // is used here.
        IroncladWar_GlobalConfig.ResourcePath path = _globalConfig.GetResourcePath(PrimaryCard.Suit);
        Transform trans = _globalConfig.GetResourceSetValue<Transform>(path, PrimaryCard.Marcher.Animation);

        Vector3 localScale = trans.localScale;
        if (FacesLeft)
        {
            // Right-team units are mirrored horizontally, and the HUD children inherit the flip,
            // which is why coins and status icons apply their own -1 x scale.
            localScale.x *= -1;
        }
        this.transform.localScale = localScale;

        LoadStopGo();
        // The health bar is built full from the effective max health.
        LoadHeath(entity.MarcherAspect.EffectiveMaxHealth, entity.MarcherAspect.EffectiveMaxHealth, FacesLeft);

        // Only Ironclad units get a head part and victory coins here; the head is registered under
        // Secondary and drawn on the head layer.
        if (PrimaryCard.Suit == CardSuit.Ironclad) {
            if (_headPivot != null) {
                Transform headPrefab = _globalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Part, cardType.Marcher.Head);
                Transform instance = Utility.Spawn(IW_GameConstants._partsPoolName, headPrefab, _headPivot);
                _headMaterial = instance.GetComponent<SpriteRenderer>().material;
                equipments.Add(HotspotID.Secondary, instance.gameObject);
                SetSpriteSortingOrder(OrderInSquare.MarcherHead, square, instance.GetComponent<SpriteRenderer>());
            }
            LoadVictoryCoin(entity.MarcherAspect.EffectiveVictory, FacesLeft);
        }

        // Assigned after the HUD and head exist, so the setter's full re-sort covers all of them.
        this.Square = square;

        // Without a deploy animation the unit is placed at the square centre, shifted in local X
        // by the battlefield background's offset, and marked Normal.
        if (preventDeployAnimation)
        {
            this.transform.position = startPos;
            Vector3 pos = this.transform.localPosition;
            pos.x += IW_Creator.Instance().BattlefieldWidget.BackgroundTrans.localPosition.x;
            this.transform.localPosition = pos;
            this.State = AnimState.Normal;
        }
        else
        {
            DeployAnimation deployAnim = useAlternateDeployAnimation ? PrimaryCard.Marcher.AlternateDeployAnimation : PrimaryCard.Marcher.DeployAnimation;
            // Any deploy animation other than None leaves a tinted idle-frame ghost on the target
            // square; the completion callbacks below destroy it, and OnDisable removes it if the
            // marcher goes away first.
            if (deployAnim != DeployAnimation.None)
            {
                Transform idleFrame = cardType.GetIdleFrame(useAlternateDeployAnimation, useSwappedStorySprite, Maybe.Nothing, Maybe.Nothing, 1f);
                idleFrame.name = this.gameObject.name + "_preview";
                _preview = idleFrame.gameObject;
                _preview.transform.parent = IW_Creator.Instance().BattlefieldWidget.transform;
                CreatePreview(_preview, square, this.transform.localScale);
            }

            // Deploy plays for every kind of deploy; PopUp turns the animator off and plays Deploy
            // again when its tween ends.
            Play(HotspotID.Base, IW_AnimationVariants.Deploy);
            Vector3 pos = this.startPos;
            // pos is the target square's centre with x replaced by the off-screen pivot for the
            // right team or the in-screen pivot for the left; walk-ins, jetpack, glider and
            // Jaegerwalker start from it.
            pos.x = FacesLeft ? IW_Creator.Instance().BattlefieldWidget.OffScreenPivot.position.x : IW_Creator.Instance().BattlefieldWidget.InScreenPivot.position.x;

            _guideMoveCount = 0;
            switch (deployAnim)
            {
                case DeployAnimation.None:
                    {
                        this.transform.position = startPos;
                        break;               
                    }
                // The four walk-in kinds share this code; only their durations in DeployDurations
                // differ.
                case DeployAnimation.WalkInFromOffscreen:
                case DeployAnimation.WalkInFromOffscreenMinus20:
                case DeployAnimation.WalkInFromOffscreenMinus10:
                case DeployAnimation.WalkInFromOffscreenPlus20:
                    {
                        this.transform.position = pos;
                        Action onComplete = () =>
						{
                            UnityEngine.Object.Destroy(_preview);
						};

                        // In guide mode some guide steps replace the plain callback with one that
                        // advances the tutorial; each replacement still destroys the preview.
                        if (_globalConfig.GuideMode) 
                        {
                            switch(_guideWidget.CurrentGuide)
                            {
								// On arrival this pauses the battle, shows the next guide, moves
								// FirstMissionTarget under the guide widget and installs a
								// one-shot button handler: clicks are ignored until Clickable, and
								// the first valid click destroys the listener, resumes and clears
								// the guide.
								case IroncladWar_GuideWidget.GuideName.Guide11SelectDeployLine:
								{
									onComplete = () =>
									{
                                        UnityEngine.Object.Destroy(_preview);
										this.battlefield.RequestPauseOrResume(true);
										_guideWidget.CreateNextGuide(null);
										_guideWidget.RecoverBg();
										_guideWidget.RedrawBg(null);
										_guideWidget._currentGuideTrans.Find("FirstMissionTarget").parent = _guideWidget.GuideWidgetTrans;
										UIEventListener.Get(_guideWidget.Button).onClick = (GameObject a)=>{
											if(!_guideWidget.Clickable){
												return ;
											}
											UnityEngine.Object.Destroy(_guideWidget.Button.GetComponent<UIEventListener>());
											this.battlefield.RequestPauseOrResume(false);
											_guideWidget.MakeBgTransparent();
											_guideWidget.DespawnCurrentGuide();
                                            _guideWidget.FirstMissionTargetTween(false);
										};
									};
									break;
								}
								// Hand clicks are blocked until the unit arrives; the next guide
								// then points at frame pivot 2 of the card at hand index 1, and
								// clicks are allowed again.
								case IroncladWar_GuideWidget.GuideName.Guide22HowToPass:
								{
									GuideMarcher = true;
									IW_Creator.Instance().PlayerUIWidget.handWidget.Guide22HowToPassCanClick = false;
									onComplete = () =>
									{
                                        UnityEngine.Object.Destroy(_preview);
										_guideWidget.DespawnCurrentGuide();
										List<Transform> cardTransList = IW_Creator.Instance().PlayerUIWidget.handWidget.CardTransList;
										_guideWidget.CreateNextGuide(cardTransList[1].GetComponent<IroncladWar_CardWidget>().FramePivots[2]);
										_guideWidget.RecoverBg();
										IW_Creator.Instance().PlayerUIWidget.handWidget.abcdefg();
										IW_Creator.Instance().PlayerUIWidget.handWidget.Guide22HowToPassCanClick = true;
									};
									break;
								}
								// The next two steps only move CurrentGuide forward on arrival;
								// Move(Index2) then counts this unit's moves for the new step.
								case IroncladWar_GuideWidget.GuideName.Guide91SelectDeployLine:
								{
									GuideMarcher = true;
									onComplete = ()=>{
                                        UnityEngine.Object.Destroy(_preview);
										_guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide91AfterSelectDeployLine;
									};
									break;
								}
								case IroncladWar_GuideWidget.GuideName.Guide82SelectDeployLine:
								{
									GuideMarcher = true;
									onComplete = ()=>{
                                        UnityEngine.Object.Destroy(_preview);
										_guideWidget.CurrentGuide = IroncladWar_GuideWidget.GuideName.Guide83AfterSelectDeployLine;
									};
									break;
								}
                            }
                        }
                        // The EnterExitBattlefield flag makes Move play the walk animation and
                        // sound and ease the tween in and out.
                        this.Move(IW_AnimConstants.DeployDurations[deployAnim], MoveFlags.EnterExitBattlefield, this.startPos, onComplete);
                        break;
                    }
                case DeployAnimation.WalkInSingleSquare:
                    {
                        // No start position is set, so the tween runs from wherever the transform
                        // already is.
                        this.Move(IW_AnimConstants.DeployDurations[deployAnim], MoveFlags.None, this.startPos);
                        break;
                    }
                case DeployAnimation.Decloak:
                    {
                        // LeanTween fades the unit's alpha to 1 over the deploy duration at its
                        // current position.
                        LeanTween.alpha(this.gameObject, 1f, IW_AnimConstants.DeployDurations[deployAnim]).setEase(LeanTweenType.linear);
                        break;
                    }
                case DeployAnimation.Jetpack:
                    {
                        this.transform.position = pos;
                        this.Move(IW_AnimConstants.DeployDurations[deployAnim], MoveFlags.Jetpack, this.startPos, () => {
                            UnityEngine.Object.Destroy(_preview);
                        });
                        // With a duration of 0 the squares count rounds to 0, so this call picks
                        // the basic jetpack sound; Move plays another sound using the real
                        // duration.
                        this.PlayMoveSound(MoveFlags.Jetpack, 0f);
                        break;
                    }
                case DeployAnimation.PopUp:
                    {
                        // The unit starts one square to the side of its target (I + 1 for the left
                        // team, I - 1 for the right) and is lifted by the height of the sprite
                        // found there, then drops onto the target in 0.25 s.
                        int newOffsetX = square.I + (FacesLeft ? -1 : 1);
                        var startSquare = new Index2(newOffsetX, square.J);
                        this.transform.position = (Vector3)IW_Creator.Instance().BattlefieldWidget.GetRegionOfGridIndex(startSquare).center;
                        Vector3 localPosition = this.transform.localPosition;
						var hoveredThing = IW_Creator.Instance().BattlefieldWidget.FindHoveredThing(this.battlefield, this.transform.position);
						var height = hoveredThing.Marcher.Marcher.MarcherSpriteRenderer.sprite.bounds.size.y;
                        localPosition.y += height;
                        this.transform.localPosition = localPosition;

                        // While it drops, the unit shows a fixed sprite with the arm hidden and
                        // the animator off; the callback turns the animator back on and replays
                        // Deploy, while the arm stays hidden here.
                        this.MarcherSpriteRenderer.sprite = _popUpInitSprite;
                        this._armPivot.gameObject.SetActive(false);
                        this.animator.enabled = false;

                        LeanTween.move(this.gameObject, this.startPos, 0.25f).onComplete = () =>
                        {
                            this.animator.enabled = true;
                            this.Play(HotspotID.Base, IW_AnimationVariants.Deploy);
                            UnityEngine.Object.Destroy(_preview);
                        };

                        Sounds.Walk.Maneuver.Infantry.Play();
                        break;
                    }
                case DeployAnimation.SpawnedInSquare:
                    {
						Maybe<IW_Entity> sentryMarcher = Maybe.Nothing; 
						// The first WarehouseSentry in the population, if any, plays its Attack2
						// animation with a deploy sound; otherwise only the barricade card gets
						// its own sound. The unit appears on the target at once.
						List<IW_Entity> sentryMarchers = pop.Where(ent=>ent.MarcherAspect.MarcherStats == IW_CardTypes.WarehouseSentry).ToList ();
						if(sentryMarchers.Count>0){
							sentryMarcher = (Maybe<IW_Entity>)sentryMarchers [0];
						}
						if (sentryMarcher.HasValue) {
							sentryMarcher.Value.Marcher.Play (HotspotID.Base, IW_AnimationVariants.Attack2);
							Sounds.Deploy.RocketAutomaton.Play();
						}
						else if (PrimaryCard == IW_CardTypes.AssaultPioneerBarricade) {
							Sounds.Deploy.AssaultPioneerBarricade.Play();
						}
						this.transform.position = startPos;
						UnityEngine.Object.Destroy(_preview);
						break;
                    }
                case DeployAnimation.GliderMilitia:
                    {
                        // A glider effect flies from the edge position to the target while the
                        // marcher already sits there on the Default sorting layer; on landing its
                        // layer becomes EffectsBehindForegroundArt, until the next Square change
                        // resets it to SmallSquareObject.
                        Transform effectPrefab = _globalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Effect, IroncladWar_GlobalConfig.ResourceKey.Effect_GliderDeploy);
                        Transform instance = Utility.Spawn(IW_GameConstants._effectPoolName, effectPrefab, IW_Creator.Instance().BattlefieldWidget.transform);
                        IroncladWar_GliderDeploy glider = instance.GetComponent<IroncladWar_GliderDeploy>();
                        this.transform.GetComponent<IroncladWar_Marcher>().MarcherSpriteRenderer.sortingLayerName = "Default";
                        this.transform.position = startPos;
                        glider.Fly(pos, startPos, IroncladWar_GliderDeploy.LandOrCrash.Land, () =>
                        {
                            UnityEngine.Object.Destroy(_preview);
                            this.transform.GetComponent<IroncladWar_Marcher>().MarcherSpriteRenderer.sortingLayerName = "EffectsBehindForegroundArt";
                        });
                        Sounds.Deploy.GlideLand.Play();
                        break;
                    }
                case DeployAnimation.TrapDoorMilitia:
                    {
                        this.transform.position = startPos;
                        break;
                    }
                case DeployAnimation.ConfederateAssassin:
                    {
                        this.transform.position = startPos;
                        break;
                    }
                case DeployAnimation.ManeuverInFromOffscreen:
                    {
                        // Runs from the current position with the battlefield entry flag and no
                        // completion callback.
                        this.Move(IW_AnimConstants.DeployDurations[deployAnim], MoveFlags.EnterExitBattlefield, this.startPos);
                        break;
                    }
                case DeployAnimation.Jaegerwalker:
                {
                    Sounds.Walk.Maneuver.Infantry.Play();
                    this.transform.position = pos;
                    // The unit jumps in an arc: 0.375 s to a midpoint at the configured height,
                    // then 0.375 s down to the target, 0.75 s in total; for example start x -200
                    // and target x 100 give a midpoint x of -50.
                    float middleX = (pos.x + startPos.x) / 2f;
                    Vector3 middlePos = new Vector3(middleX, _globalConfig.JaegerwalkerDeployY, startPos.z);
                    this._armPivot.gameObject.SetActive(false);
                    // The HUD locks are set only when a shadow exists, and the release callback
                    // writes the four pivots only in that case too.
                    if (ShadowSpriteRenderer != null)
                    {
                        _lockShadow = true;
                        _lockShadowPositionY = ShadowSpriteRenderer.transform.position.y;
                        _lockStopGo = true;
                        _lockStopGoPositionY = _stopGoPivot.position.y;
                        _lockHealth = true;
                        _lockHealthPositionY = _healthPivot.position.y;
                        _lockVictoryCoin = true;
                        _vplockVictoryCoinPosisionY = _victoryCoinPivot.position.y;
                    }
                    transform.DOMove(middlePos, 0.375f).OnComplete(() =>
                    {
                        transform.DOMove(startPos, 0.375f).OnComplete(() =>
                        {
                            UnityEngine.Object.Destroy(_preview);
                            _lockShadow = false;
                            _lockStopGo = false;
                            _lockHealth = false;
                            _lockVictoryCoin = false;
                            // After the locks are released the pivots are snapped once more to
                            // their saved Y, so the last tween frame cannot leave them lifted.
                            if (ShadowSpriteRenderer != null)
                            {
                                SetPositionY(_shadow, _lockShadowPositionY);
                                SetPositionY(_stopGoPivot, _lockStopGoPositionY);
                                SetPositionY(_healthPivot, _lockHealthPositionY);
                                SetPositionY(_victoryCoinPivot, _vplockVictoryCoinPosisionY);
                            }
                        });
                    });
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Shows the arm again after the PopUp deploy hid it.
    /// </summary>
    private void AfterPopUpDeploy()
    {
        this._armPivot.gameObject.SetActive(true);
    }

    /// <summary>
    /// Move specified duration, moveFlags, newSquare and onCompleteFun.
    /// </summary>
    /// <param name="duration">Duration.</param>
    /// <param name="moveFlags">Move flags.</param>
    /// <param name="newSquare">New square.</param>
    /// <param name="onCompleteFun">On complete fun.</param>
    public void Move(float duration, MoveFlags moveFlags, Index2 newSquare, Action onCompleteFun = null)
    {
        // Square is set before the tween starts, so sorting switches to the destination at once.
        // In guide mode the unit's moves are then counted, mission hints are built, and the
        // combined callbacks are passed to the Vector3 overload aimed at the square's centre.
        this.Square = newSquare;
        Action action = null;
		// Each guide step watches one card type and fires on its first or second move; for example
		// in Guide12 the PrototypeChassis's second move points the next guide at the card at hand
		// index 1.
		if(_globalConfig.GuideMode) 
		{
            bool canInvokeAct = false;
            Transform cardForChoosingLine = null;
			switch(_guideWidget.CurrentGuide)
			{
				case IroncladWar_GuideWidget.GuideName.Guide12PraiseAndTellTarget:
				{
					if(this.PrimaryCard==IW_CardTypes.PrototypeChassis){
						_guideMoveCount++;
                        if (_guideMoveCount == 2) {
                            canInvokeAct = true;
                            cardForChoosingLine = IW_Creator.Instance().PlayerUIWidget.handWidget.CardTransList[1];
                        }
					}
					break;
				}
				case IroncladWar_GuideWidget.GuideName.Guide15SelectManenverLine:
				{
					if(this.PrimaryCard==IW_CardTypes.PrototypeChassis){
						_guideMoveCount++;
                        if (_guideMoveCount == 1) {
                            canInvokeAct = true;
                        }
					}
					break;
				}
				case IroncladWar_GuideWidget.GuideName.Guide16PraiseManeuverSuccessAndWait:
				{
					if(this.PrimaryCard==IW_CardTypes.PrototypeChassis){
						_guideMoveCount++;
                        if (_guideMoveCount == 2) {
                            canInvokeAct = true;
                            cardForChoosingLine = IW_Creator.Instance().PlayerUIWidget.handWidget.CardTransList[4];
                        }
					}
					break;
				}
				case IroncladWar_GuideWidget.GuideName.Guide31TheirAttackRange:
				{
					if(this.PrimaryCard==IW_CardTypes.LightChassis){
						_guideMoveCount++;
                        if (_guideMoveCount == 2) {
                            canInvokeAct = true;
                        }
					}
					break;
				}
				case IroncladWar_GuideWidget.GuideName.Guide83AfterSelectDeployLine:
				{
					if(this.PrimaryCard==IW_CardTypes.Scout){
						_guideMoveCount++;
                        if (_guideMoveCount == 2) {
                            canInvokeAct = true;
						}
					}
					break;
				}
				case IroncladWar_GuideWidget.GuideName.Guide91AfterSelectDeployLine:
				{
					if(this.PrimaryCard==IW_CardTypes.InexperiencedRiflemen){
						_guideMoveCount++;
						if(_guideMoveCount==2){
                            canInvokeAct = true;
						}
					}
					break;
				}
            }

			if(canInvokeAct){
				action = ()=>{
					// The step is read when the move finishes, not when it starts, so if the guide
					// advanced during the tween a different case or none runs, and the counter is
					// reset to zero either way.
					switch(_guideWidget.CurrentGuide){
						case IroncladWar_GuideWidget.GuideName.Guide12PraiseAndTellTarget:
						{
							_guideWidget.CreateNextGuide(cardForChoosingLine.GetComponent<IroncladWar_CardWidget>().FramePivots[2]);
							_guideWidget.RecoverBg();
							_lobbyWidget.SetParentAndSetActive(cardForChoosingLine,_guideWidget.GuideWidgetTrans);
                            // The battle pauses only if CreateNextGuide actually moved the guide
                            // on to Guide13.
                            if (_guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide13SelectManeuver)
                            {
                                battlefield.RequestPauseOrResume(true);
                            }
							break;
						}
						case IroncladWar_GuideWidget.GuideName.Guide15SelectManenverLine:
						{
							_guideWidget.CreateNextGuide(null);
							_guideWidget.RecoverBg();
							_guideWidget.RedrawBg(null);
							// Same one-shot pattern as the deploy callbacks: a click is ignored
							// until Clickable, and the first valid click destroys the listener
							// component so the handler cannot run twice.
							UIEventListener.Get(_guideWidget.Button).onClick =(GameObject a)=>{
								if(!_guideWidget.Clickable){
									return;
								}
								UnityEngine.Object.Destroy(_guideWidget.Button.GetComponent<UIEventListener>());
								battlefield.RequestPauseOrResume(false);
								_guideWidget.MakeBgTransparent();
								_guideWidget.DespawnCurrentGuide();
							};
							battlefield.RequestPauseOrResume(true);
							break;
						}
						case IroncladWar_GuideWidget.GuideName.Guide16PraiseManeuverSuccessAndWait:
						{
							_guideWidget.CreateNextGuide(null);
							_guideWidget.RecoverBg();
							_guideWidget.RedrawBg(null);
							// This click keeps the battle paused, and after DelayTime the next
							// guide points at the card at hand index 4, which is then moved under
							// the guide widget.
							UIEventListener.Get(_guideWidget.Button).onClick = (GameObject a)=>{
								if(!_guideWidget.Clickable){
									return;
								}
								UnityEngine.Object.Destroy(_guideWidget.Button.GetComponent<UIEventListener>());
								battlefield.RequestPauseOrResume(true);
								_guideWidget.MakeBgTransparent();
								_guideWidget.DespawnCurrentGuide();
								LeanTween.delayedCall(_guideWidget.DelayTime,()=>{
                                    _guideWidget.CreateNextGuide(cardForChoosingLine.GetComponent<IroncladWar_CardWidget>().FramePivots[2]);
									_guideWidget.RecoverBg();
									_lobbyWidget.SetParentAndSetActive(cardForChoosingLine, _guideWidget.GuideWidgetTrans);
								});
							};
							battlefield.RequestPauseOrResume(true);
							break;
						}
						case IroncladWar_GuideWidget.GuideName.Guide31TheirAttackRange:
						{
							IW_Creator.Instance().PlayerUIWidget.battlefield.RequestPauseOrResume(true);
							IW_Creator.Instance().PlayerUIWidget.handWidget.DeselectSelectedCard();
							_guideWidget.CreateNextGuide(null);
							_guideWidget.RecoverBg();
			    			_guideWidget.RedrawBg(null);
							break;
						}
						case IroncladWar_GuideWidget.GuideName.Guide83AfterSelectDeployLine:
						{
							IW_Creator.Instance().PlayerUIWidget.battlefield.RequestPauseOrResume(true);
							// The first child under frame pivot 1 of every card in the first hand
							// group is shown; the click handler, installed only after the
							// configured delay, hides them again, resumes, hides the guide
							// background and saves the current guide to the profile slot.
							_guideWidget.CreateNextGuide(IW_Creator.Instance().PlayerUIWidget.FramePivots[0]);
                            Transform childHandCardTrans = IW_Creator.Instance().PlayerUIWidget.handWidget.transform.GetChild(0);
                            var cardWidgets = childHandCardTrans.GetComponentsInChildren<IroncladWar_CardWidget>(true);
							for(int i=0;i<cardWidgets.Length;i++)
                            {
                                Transform framePivot = cardWidgets[i].FramePivots[1];
                                if(framePivot.childCount > 0){
                                    framePivot.GetChild(0).gameObject.SetActive(true);
                                }
                            }
                            _guideWidget.RecoverBg();
			    			_guideWidget.RedrawBg(null);
							LeanTween.delayedCall(IW_Creator.Instance().GlobalConfig.Guide83AfterSelectDeployLineDelayTime, ()=>{
								UIEventListener.Get(_guideWidget.Button).onClick = (GameObject a)=>{
									if(!_guideWidget.Clickable){
										return;
									}
                                    for(int i=0;i<cardWidgets.Length;i++)
                                    {
	                                    Transform framePivot = cardWidgets[i].FramePivots[1];
	                                    if(framePivot.childCount > 0){
	                                        framePivot.GetChild(0).gameObject.SetActive(false);
	                                    }
                                    }
									IW_Creator.Instance().PlayerUIWidget.battlefield.RequestPauseOrResume(false);
									UnityEngine.Object.Destroy(_guideWidget.Button.GetComponent<UIEventListener>());
									_guideWidget.DespawnCurrentGuide();
									_guideWidget.GuideBg.SetActive(false);
									IW_GameGlobal.CurrentProfile.Slot.guid = _guideWidget.CurrentGuide;
		                            IW_GameGlobal.CurrentProfile.Save();
								};
							});
							break;
						}
						case IroncladWar_GuideWidget.GuideName.Guide91AfterSelectDeployLine:
						{
							IW_Creator.Instance().PlayerUIWidget.handWidget.DeselectSelectedCard();
							IW_Creator.Instance().PlayerUIWidget.battlefield.RequestPauseOrResume(true);
							_guideWidget.CreateNextGuide(null);
							_guideWidget.RecoverBg();
			    			_guideWidget.RedrawBg(null);
							break;
						}
					}
					_guideMoveCount = 0;
				};
            }
        }

  		// Mission hints for the left-team unit replace any guide action. In ThirdTutorial with two
  		// wreckage pieces left, arriving at square 2 shows a stop hint and square 3 removes it;
  		// with one left, square 5 shows it and square 6 removes it. Each hint appears only if the
  		// unit is still set to Go when it arrives.
  		var battlefieldMirror = IW_Creator.Instance().BattlefieldWidget.BattlefieldMirror;
        if(battlefieldMirror.Mission==IW_MissionTypes.ThirdTutorial && !FacesLeft)
        {
            var redCardsFromP2 = battlefieldMirror.Things.Where(x=>x.Marcher.MarcherAspect.Team==TeamChoice.RightTeam);
            var remanentWreckageFromP2 = redCardsFromP2.Where(x=>x.Marcher.Marcher.PrimaryCard == IW_CardTypes.PropHeavyWreckage); // 筛选出右侧残骸.
            
            if(_guideWidget.CurrentGuide >= IroncladWar_GuideWidget.GuideName.Guide29SelectCarbineMusketTarget)
            {
                if(remanentWreckageFromP2.Count()==2 && newSquare.I==2) // 如果左侧还有残骸,则移动的时候出现 点击蓝图1
                {
                    action = ()=>{
                        if(entity.MarcherAspect.Control == StopOrGo.Go){
                            SpawnClickHint("前方很危险！","点击让我暂停");
                            hintType = HintType.StopHint;
                        }
                    };
                }
                if(newSquare.I==3) // 假如机甲达到了第3格子(左), 就把点击蓝图1提示取消。
                {
                    DespawnClickHint();
                }
            }
            
            if(remanentWreckageFromP2.Count() == 1 && newSquare.I == 5) // 如果左侧还有残骸, 移动的时候到达第5格, 机甲会有点击蓝图1提示。
            {
                action = ()=>{
                    if(entity.MarcherAspect.Control == StopOrGo.Go){
                        SpawnClickHint("前方很危险！","点击让我暂停");
                        hintType = HintType.StopHint;
                    }
                };
            }
            if(newSquare.I == 6) // 假如机甲达到了第6格子(右),就把点击蓝图1提示取消。
            {
                DespawnClickHint();
            }
        }

        // For infantry that is advancing once the guide has passed Guide93 and no guide is on
        // screen, squares (2,1) and (4,2) get a stop hint on arrival, and a move to any other
        // square removes the current hint straight away.
        if(battlefieldMirror.Mission==IW_MissionTypes.CharlestonSC && !FacesLeft && this.PrimaryCard.Suit==CardSuit.Infantry && entity.MarcherAspect.Control == StopOrGo.Go 
           && _guideWidget.CurrentGuide >= IroncladWar_GuideWidget.GuideName.Guide93PraiseAndTellAnother && _guideWidget._currentGuideTrans==null)
        {
            if((newSquare.I==2 && newSquare.J==1) || (newSquare.I==4 && newSquare.J==2))//需要提示的坐标为water tower 的两个点儿。
            {
                action = ()=>{
                    if(entity.MarcherAspect.Control == StopOrGo.Go)
                    {
                        SpawnClickHint("暂停士兵！","从而占领炮台");
                        hintType = HintType.StopHint;
                    }
                };
            }
            else
            {
                DespawnClickHint();
            }
        }

        // SavannahGA: arriving at square 5 while still set to Go shows a stop hint, and a move to
        // square 6 removes it.
        if(battlefieldMirror.Mission==IW_MissionTypes.SavannahGA && !FacesLeft)
        {
            if(newSquare.I == 5)
			{
                action = ()=>{
                    if(entity.MarcherAspect.Control == StopOrGo.Go){
                        SpawnClickHint("前方有陷阱！","点击让我暂停");
                        hintType = HintType.StopHint;
                    }
                };
            }
            else if(newSquare.I==6)
			{
                DespawnClickHint();
            }
        }

        // 'action' holds only the last assignment made above. When several mission checks match
        // the same square, the later check's hint wins and any guide-step callback is replaced.
        // The caller's onCompleteFun runs after it.
        this.Move(duration, moveFlags, (Vector3)IW_Creator.Instance().BattlefieldWidget.GetRegionOfGridIndex(newSquare).center, action + onCompleteFun);
    }

    /// <summary>
    /// Move the specified duration, moveFlags, to and onCompleteFun.
    /// </summary>
    /// <param name="duration">Duration.</param>
    /// <param name="moveFlags">Move flags.</param>
    /// <param name="to">To.</param>
    /// <param name="onCompleteFun">On complete fun.</param>
    public void Move(float duration, MoveFlags moveFlags, Vector3 to, Action onCompleteFun = null)
    {
        // A pushed unit plays its default animation and slides with no sound, without a walk
        // cycle.
        if (moveFlags.HasFlag(MoveFlags.Pushed))
        {
            Play(HotspotID.Base, IW_AnimationVariants.Default);
            LeanTween.move(this.gameObject, to, duration).setEase(LeanTweenType.easeInOutQuad).onComplete = () =>
            {
                if (onCompleteFun != null)
                {
                    onCompleteFun();
                }
            };
            return;
        }

        // This extra sound plays only when lastUpdateTime is positive; most branches below also
        // play their own.
        if (lastUpdateTime > 0f)
        {
            PlayMoveSound(moveFlags, duration);
        }
        // FarOffscreen only starts the Exit animation; nothing is tweened and onCompleteFun is
        // never called on this path.
        if (moveFlags.HasFlag(MoveFlags.FarOffscreen))
        {
            Play(HotspotID.Base, IW_AnimationVariants.Exit);
        }
        else if (moveFlags.HasFlag(MoveFlags.EnterExitBattlefield))
        {
            PlayMoveSound(MoveFlags.None, duration);
            Play(HotspotID.Base, IW_AnimationVariants.Walk);
            LeanTween.move(this.gameObject, to, duration).setEase(LeanTweenType.easeInOutQuad).onComplete = () =>
            {
                if (onCompleteFun != null)
                {
                    onCompleteFun();
                }
            };
        }
        else if (moveFlags.HasFlag(MoveFlags.Jetpack))
        {
            // The jetpack path takes a fixed 1.5 s whatever duration says: up 80 local units in
            // 0.5 s, across to to.x in 0.5 s, then down 80 in 0.5 s. Only to.x is used, so the
            // unit ends at its starting Y, and duration only picks the sound.
            PlayMoveSound(MoveFlags.Jetpack, duration);
            if (ShadowSpriteRenderer != null)
            {
                _lockShadow = true;
                _lockShadowPositionY = ShadowSpriteRenderer.transform.position.y;
            }
            float posY = this.transform.localPosition.y;
            posY += 80f;
            Play(HotspotID.Base, IW_AnimationVariants.Ascend);
            LeanTween.moveLocalY(this.gameObject, posY, 0.5f).onComplete = () =>
            {
                this.Play(HotspotID.Base, IW_AnimationVariants.Walk2);
                LeanTween.moveX(this.gameObject, to.x, 0.5f).onComplete += () =>
                {
                    posY -= 80f;
                    this.Play(HotspotID.Base, IW_AnimationVariants.Descend);
                    LeanTween.moveLocalY(this.gameObject, posY, 0.5f).onComplete = () =>
                    {
                        // The shadow lock is released and the shadow snapped to its saved Y before
                        // the caller's callback runs.
                        _lockShadow = false;
                        this.SetPositionY(this._shadow, _lockShadowPositionY);
                        if( onCompleteFun != null)
                        {
                            onCompleteFun();
                        }
                    };
                };
            };
        }
        else if (moveFlags.HasFlag(MoveFlags.Backwards))
        {
            // Backwards plays the walk animation with the same eased tween as a normal move, with
            // no sound played in this branch.
            Play(HotspotID.Base, IW_AnimationVariants.Walk);
            InterpFunc reverse = (t) =>
            {
                return 1 - PrimaryCard.Marcher.MoveInterpFunc(1 - t);
            };
            LeanTween.move(this.gameObject, to, duration).setEase(LeanTweenType.easeInOutQuad).onComplete = () =>
            {
                if (onCompleteFun != null)
                {
                    onCompleteFun();
                }
            };
        }
        else
        {
            PlayMoveSound(MoveFlags.None, duration);
            Play(HotspotID.Base, IW_AnimationVariants.Walk);
            LeanTween.move(this.gameObject, to, duration).setEase(LeanTweenType.easeInOutQuad).onComplete = () =>
            {
                if (onCompleteFun != null)
                {
                    onCompleteFun();
                }
            };
        }
    }

    /// <summary>
    /// Replaces any existing click hint with a new two-line bubble that pops in, and deselects the
    /// selected hand card; callers set hintType after this returns.
    /// </summary>
    void SpawnClickHint(string text1,string text2)
    {
        Transform trans = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.ClickHint);
        Transform parent = transform;
        if(HintPivot!=null){
            parent = HintPivot;
        }
        DespawnClickHint();
        _clickHintTrans = Utility.Spawn(IW_GameConstants._uiPersistPoolName, trans, parent);
        IroncladWar_MarcherHint hint = _clickHintTrans.GetComponent<IroncladWar_MarcherHint>();
        var dialogTrans = hint.DialogPivot;

        hint.Text1.text = text1;
        hint.Text2.text = text2;
        dialogTrans.localScale = Vector3.zero;
        LeanTween.scale(dialogTrans.gameObject, Vector3.one, hint.BubbleTwnScaleTime).setEase(hint.BubbleTwnScaleType);
        IW_Creator.Instance().PlayerUIWidget.handWidget.DeselectSelectedCard();
    }

    //  点击脚底！
    public void StopGoToggled(StopOrGo control)
    {
        // Locked units give no sound, notification or hint change; the test mirrors
        // GetStopGoSprite's Locked condition.
        if (entity.MarcherAspect.ControlLocked || PrimaryCard.Marcher.Immobile || (PrimaryCard.Marcher.Speed > 0 && entity.MarcherAspect.EffectiveSpeed == 0)) {
            return;
        }
        // A click hint is removed only when the toggle is the one it asks for: Stop for a
        // StopHint, Go for a ContinueHint.
        if(_clickHintTrans!=null){
            if(hintType == HintType.StopHint && control == StopOrGo.Stop){
                DespawnClickHint();
            }
            if(hintType == HintType.ContinueHint && control == StopOrGo.Go){
                DespawnClickHint();
            }
        }

        if (control == StopOrGo.Go) {
            Sounds.MarcherGo.Play();
        } else {
            Sounds.MarcherStop.Play();
        }
        if (control == StopOrGo.Go) {
            cardNotification.Add("前进", NotificationAnimationType.Go);
        } else {
            cardNotification.Add("暂停", NotificationAnimationType.Stop);
        }

        if (lastUpdateTime <= 0f) {
            return;
        }
    }

    /// <summary>
    /// Looks up the child named after the hotspot; a missing pivot is logged and returns
    /// Vector3.zero, which callers cannot tell apart from a real pivot at the origin.
    /// </summary>
    public Vector3 GetHotspot1(HotspotID spot)
    {
        var pivot = this.transform.Find(spot.Name);
        if (pivot == null) {
            UnityEngine.Debug.Log("Pivot " + spot.Name + " is missing!");
            return Vector3.zero;
        }

        return pivot.position;
    }

    public void Equip(HotspotID spot, IW_CardType equipCard)
    {
        // The primary slot's shadow override is recorded before the equipment check, so it is
        // stored even for cards that show no parts.
        if (equipCard.Equipment.Slot == EquipmentSlot.Primary) {
            overrideShadowFromPart = equipCard.Equipment.OverrideShadow;
        }

        // Unequipping first keeps one part per hotspot, so the Add below never meets an existing
        // key; cards that disallow equipment stop after this with the hotspot left empty.
        UnEquip(spot);

        if (!PrimaryCard.Marcher.AllowsEquipment) {
            return;
        }

        Transform prefab = _globalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Part, equipCard.Equipment.Animation);
        Transform pivot = this.transform.Find(spot.Name);
        Transform instance = Utility.Spawn(IW_GameConstants._partsPoolName, prefab, pivot);
        instance.localPosition = prefab.localPosition;
        instance.localScale = prefab.localScale;
        equipments.Add(spot, instance.gameObject);
        SpriteRenderer sprteRenderer = instance.GetComponent<SpriteRenderer>();
        // Body part materials are captured so EmissionOrNot can tint the arm or head as well.
        if (sprteRenderer) {
            if (spot == HotspotID.Primary) {
                _armMaterial = sprteRenderer.material;
            } else if (spot == HotspotID.Secondary) {
                _headMaterial = sprteRenderer.material;
            }
        }

        if (entity.MarcherAspect.MarcherStats == IW_CardTypes.WarehouseSentry) {
            SetSpriteSortingOrder(OrderInSquare.MarcherHead, square, sprteRenderer);
        } else {
            SetSpriteSortingOrder(OrderInSquare.MarchersEquip, square, sprteRenderer);
        }

        Transform childLight = instance.Find("Light");
        if (childLight != null) {
            SetLightSort(childLight);
        }

        // The full re-sort also covers HUD elements and lights on other parts.
        UpdateAllSpritesSortingOrder();

        // Guide29 tutorial: after DelayTime + 0.4 s this unit's range overlay fades from alpha 0
        // up to its alpha plus a guide-set amount and back in an endless loop while the battle is
        // paused; a click restores it, and after another delay the ranges of the other Ironclad
        // units pulse the same way until a final click stops every tween and resumes.
        if (_guideWidget.CurrentGuide == IroncladWar_GuideWidget.GuideName.Guide29SelectCarbineMusketTarget)
        {
            this.battlefield.RequestPauseOrResume(false);
            _guideWidget.DespawnCurrentGuide();
            _guideWidget.MakeBgTransparent();
            LeanTween.delayedCall(_guideWidget.DelayTime + 0.4f, ()=>{
                Color originalColor = Color.white;
                DG.Tweening.Tweener tweener = null;
                if (_attackRangeSpriteRenderer != null)
                {
                    originalColor = _attackRangeSpriteRenderer.color;
                    var color = originalColor;
                    color.a = 0;
                    _attackRangeSpriteRenderer.color = color;
					tweener = _attackRangeSpriteRenderer.DOFade(originalColor.a + _guideWidget.OwnedAttackRangeFadeEndAddition,_guideWidget.AttackRangeFadeDuration).SetLoops(int.MaxValue,DG.Tweening.LoopType.Yoyo).SetEase(DG.Tweening.Ease.InOutQuad);
                }
                _guideWidget.CreateNextGuide(null);
                _guideWidget.RecoverBg();
	    		_guideWidget.RedrawBg(null);
                IW_Creator.Instance().PlayerUIWidget.battlefield.RequestPauseOrResume(true);

                UIEventListener.Get(_guideWidget.Button).onClick = (GameObject a)=>{
					if(!_guideWidget.Clickable){
						return ;
					}
                    if (_attackRangeSpriteRenderer != null)
                    {
						if(tweener!=null){
							tweener.Kill();
						}
                        _attackRangeSpriteRenderer.color = originalColor;
                    }
					UnityEngine.Object.Destroy(_guideWidget.Button.GetComponent<UIEventListener>());
					_guideWidget.MakeBgTransparent();
                    _guideWidget.DespawnCurrentGuide();
                    LeanTween.delayedCall(_guideWidget.DelayTime + 0.4f, ()=>{
                        // 让剩下的敌军士兵显示出攻击范围。
                        List<DG.Tweening.Tweener> tweeners = new List<DG.Tweening.Tweener>();
                        foreach(var e in battlefield.Population)
                        {
                            if(e.Marcher != this && e.Marcher._attackRangeSpriteRenderer != null && e.Marcher.PrimaryCard.Suit==CardSuit.Ironclad)
                            {
                                originalColor = e.Marcher._attackRangeSpriteRenderer.color;
                                var color = originalColor;
                                color.a = 0;
                                e.Marcher._attackRangeSpriteRenderer.color = color;
                                DG.Tweening.Tweener enemyTweener = e.Marcher._attackRangeSpriteRenderer.DOFade(originalColor.a + _guideWidget.EnemyAttackRangeFadeEndAddition,_guideWidget.AttackRangeFadeDuration).SetLoops(int.MaxValue,DG.Tweening.LoopType.Yoyo).SetEase(DG.Tweening.Ease.InOutQuad);
                                tweeners.Add(enemyTweener);
                            }
                        }

                        _guideWidget.CreateNextGuide(null);
                        _guideWidget.RecoverBg();
			    		_guideWidget.RedrawBg(null);
				
						UIEventListener.Get(_guideWidget.Button).onClick = (GameObject b)=>{
							if(!_guideWidget.Clickable){
								return ;
							}
                            foreach(var enemyTweener in tweeners)
                            {
                                enemyTweener.Kill();
                            }
                            foreach(var e in battlefield.Population)
                            {
                                if(e.Marcher != this && e.Marcher._attackRangeSpriteRenderer != null)
                                {
                                    e.Marcher._attackRangeSpriteRenderer.color = originalColor;
                                }
                            }
							UnityEngine.Object.Destroy(_guideWidget.Button.GetComponent<UIEventListener>());
							_guideWidget.MakeBgTransparent();
							_guideWidget.DespawnCurrentGuide();
                            IW_Creator.Instance().PlayerUIWidget.battlefield.RequestPauseOrResume(false);
						};
                    });
				};
			});
        }
    }

    /// <summary>
    /// Nothing happens if no part is registered at the spot; otherwise the part goes back to the
    /// parts pool under the pool's own transform, which also leaves the head pivot empty so Update
    /// can spawn a fresh head.
    /// </summary>
    public void UnEquip(HotspotID spot)
    {
        GameObject gameObject;
        if (equipments.ContainsKey(spot)) {
            gameObject = equipments[spot];
        } else {
            return;
        }

        SpawnPool pool = PoolManager.Pools[IW_GameConstants._partsPoolName];
        pool.Despawn(gameObject.transform, pool.transform);
        this.equipments.Remove(spot);

        if (spot == HotspotID.Primary) {
            _armMaterial = null;
        } else if (spot == HotspotID.Secondary) {
            _headMaterial = null;
        }
    }

    /// <summary>
    /// Base means the marcher's own Animator; any other hotspot returns its part's Animator, or
    /// null when no part is equipped there.
    /// </summary>
    public Animator GetAnimator(HotspotID spot)
    {
        if (spot == HotspotID.Base) {
            return GetComponent<Animator>();
        }

        GameObject hotspotGo;
        if (!equipments.TryGetValue(spot, out hotspotGo)) {
            return null;
        }

        return hotspotGo.GetComponent<Animator>();
    }

	/// <summary>
	/// Base maps to the marcher itself; other hotspots return the equipped part or null.
	/// </summary>
	public GameObject GetHotspotGo(HotspotID spot)
	{
		if(spot == HotspotID.Base)
		{
			return this.gameObject;
		}

		GameObject hotspotGo ;
		if(equipments.TryGetValue(spot,out hotspotGo))
		{
			return hotspotGo;
		}

		return null;
	}

    /// <summary>
    /// Returns the Animator on the hotspot object's "Light" child, or null if the hotspot or the
    /// child is missing.
    /// </summary>
    public Animator GetLightAnimator(HotspotID spot)
    {
        UnityEngine.GameObject tr = GetHotspotGo(spot);
        if (tr == null) {
            return null;
        }
        var subTr = tr.transform.Find("Light");
        if (subTr == null) {
            return null;
        }

        return subTr.GetComponent<Animator>();
    }

    /// <summary>
    /// While burning, the variant goes to the burning animation with a disintegrate sound and
    /// nothing else plays. Otherwise the state plays from the start on layer 0 only if the animator
    /// has it, and then the matching light variant, if listed, plays on the Light child.
    /// </summary>
    public void Play(HotspotID spot, AnimationVariant variant, float lightAnimDuration = -1f)
    {
        if (burningAnimation.HasValue) {
            burningAnimation.Value.Variant = variant;
            Sounds.Death.Disintegrate.Play();
            return;
        }

        Animator anim = GetAnimator(spot);
        if (anim != null && anim.HasState(0, Animator.StringToHash(variant.Name)))
        {
            anim.Play(variant.Name, 0, 0f);
        }

        AnimationVariant lightVariant;
        if (!LightVariants.TryGetValue(variant, out lightVariant)) {
            return;
        }

        var lightAnim = GetLightAnimator(spot);
        if (lightAnim != null && lightAnim.HasState(0, Animator.StringToHash(lightVariant.Name)))
        {
            lightAnim.Play(lightVariant.Name, 0, 0f);
        }
    }

    public void TellCurrentHealth(int health, bool disableIdleSteam)
    {
        // Repeated reports of the same health do nothing; otherwise the new health is recorded for
        // the next comparison.
        if (health == lastHealth) {
            return;
        }
        var v = GetHealthStateVariant(IW_AnimationVariants.Switch, health);

        lastHealth = health;
    }

    /// <summary>
    /// Health-state events are keyed by health. The bracketing pair is found, and if health has
    /// reached the next event's time that event is used, so with events at 1 and 3 a health of 3
    /// uses the second event's map; a variant missing from the map gives Nothing.
    /// </summary>
    private Maybe<AnimationVariant> GetHealthStateVariant(AnimationVariant variant, int health)
    {
        if (!PrimaryCard.Marcher.HealthStateAnimations.HasEvents) {
            return Maybe.Nothing;
        }

        Impeller.Event<SortedList<AnimationVariant, AnimationVariant>> previousEvent;
        Impeller.Event<SortedList<AnimationVariant, AnimationVariant>> nextEvent;
        PrimaryCard.Marcher.HealthStateAnimations.GetEventsBracketing(health, out previousEvent, out nextEvent);
        if (health >= nextEvent.Time) {
            previousEvent = nextEvent;
        }

        AnimationVariant v;
        if (!previousEvent.State.TryGetValue(variant, out v)) {
            return Maybe.Nothing;
        }

        return Maybe.Just(v);
    }

    public void SetOnFire(IAnimatableType<Impeller.Sprite> burningAnim)
    {
    }

    /// <summary>
    /// Jetpack sounds scale with distance: squares = round(duration / seconds per square), where 4
    /// or more uses Jetpack4, 3 uses Jetpack3 and anything less the basic one. Math.Round rounds
    /// halves to even, so 2.5 squares counts as 2.
    /// </summary>
    void PlayMoveSound(MoveFlags moveFlags, float duration)
    {
        if (moveFlags.HasFlag(MoveFlags.Jetpack)) {
            int squaresTravelled = (int)Math.Round((double)(duration / IW_Battlefield.SecondsPerSquareForSpecialMove));
            if (squaresTravelled >= 4) {
                Sounds.Walk.Jetpack4.Play();
            } else if (squaresTravelled == 3) {
                Sounds.Walk.Jetpack3.Play();
            } else {
                Sounds.Walk.Jetpack.Play();
            }
        } else if (moveFlags.HasFlag(MoveFlags.FarOffscreen)) {
            // Far-offscreen moves schedule the looping sound to stop after 4.2 s; warehouse
            // sentries are silent, and other units schedule their card's walk sound after its
            // delay.
            Population.ScheduleEvent(4.2f, IW_GameGlobal.SoundController.StopLoop);
        } else {
			if(this.PrimaryCard == IW_CardTypes.WarehouseSentry)
			{
				return ;
			}
            Population.ScheduleSound(this.PrimaryCard.WalkSoundDelay, this.PrimaryCard.WalkSound);
        }
    }

    /// <summary>
    /// Clears everything a previous spawn left behind: hints, the range sprite, equipped parts,
    /// status icons, health pips, victory coins and the stop/go icon. HideHUD(true) sets the HUD
    /// pivots active again for the next use.
    /// </summary>
    public void Reset()
    {
        DespawnClickHint();
        DespawnNoClickHint();
        if (_attackRangeSpriteRenderer)
        {
            _attackRangeSpriteRenderer.sprite = null;
        }
        this.HideHUD(true);
        if(this.equipments.Count != 0)
        {
            foreach (var equipment in equipments.Values)
            {
				PoolManager.Pools[IW_GameConstants._partsPoolName].Despawn(equipment.transform);
            }
            equipments.Clear();
        }
        DespawnAllStatusIcons();
        DespawnSpriteRenderers(ref _healthSpriteRenderers);
        DespawnSpriteRenderers(ref _victoryCoinSpriteRenderers);
        if (_stopGoSpriteRenderer)
        {
            Utility.Despawn(IW_GameConstants._uiPersistPoolName, _stopGoSpriteRenderer.transform);
            _stopGoSpriteRenderer = null;
        }

        DespawnClickHint();
        DespawnNoClickHint();
    }

    /// <summary>
    /// The array is passed by ref so the field itself becomes null, which makes the next LoadHeath
    /// build a new set; a null array is skipped.
    /// </summary>
    private void DespawnSpriteRenderers(ref SpriteRenderer[] spriteRenderers){
        if(spriteRenderers!=null){
            for(int i=0;i<spriteRenderers.Length;i++)
            {
                Utility.Despawn(IW_GameConstants._uiPersistPoolName, spriteRenderers[i].transform);
            }
            spriteRenderers = null;
        }
    }

    /// <summary>
    /// The argument goes straight to SetActive, so true shows the HUD; the health pivot is
    /// required, while stop/go and victory pivots are optional.
    /// </summary>
    public void HideHUD(bool show)
    {
        _healthPivot.gameObject.SetActive(show);
        if (_stopGoPivot != null)
        {
            _stopGoPivot.gameObject.SetActive(show);
        }
        if (_victoryCoinPivot != null)
        {
            _victoryCoinPivot.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Effects are compared element by element with the previous frame's, and a length difference
    /// also counts as a change; only then are all icons cleared and rebuilt.
    /// </summary>
    private void DrawStatusIcons(Index2 square)
    {
        IW_MarcherAspect aspect = entity.MarcherAspect;
        var current = aspect.StatusEffects;
        bool change = false;
        if (current.Length == _lastFrameStatusEffects.Length)
        {
            for (int i = 0; i < current.Length; i++)
            {
                if (!current[i].Equals(_lastFrameStatusEffects[i]))
                {
                    change = true;
                }
            }
        }
        else
        {
            change = true;
        }
        if (!change)
        {
            return;
        }
        DespawnAllStatusIcons();
        // Icons stack upward starting from the last effect, and every matching table entry spawns
        // one; for example with heights 10 then 12 for the last two effects, they sit at y = 0 and
        // y = 12 (10 + 2). Right-team icons get a -1 x scale.
        if (current.Length > 0 && aspect.MarcherStats.Marcher.DrawUnitUI)
        {
            int facingDir = aspect.Team == TeamChoice.LeftTeam ? 1 : -1;
            var scale = new Vector3(facingDir, 1f, 1f);
            var statusAndIcons = _globalConfig.StatusAndIcons;
            float accumY = 0;
            for (var i = current.Length - 1; i >= 0; i--)
            {
                StatusEffect effect = current[i];
                for (int j = 0; j < statusAndIcons.Length; j++)
                {
                    StatusAndIcon statusAndIcon = statusAndIcons[j];
                    if (statusAndIcon.StatusEffect == effect)
                    {
                        Transform prefab = _globalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_U2DSpriteRenderer);
                        Transform instance = Utility.Spawn(IW_GameConstants._uiPersistPoolName, prefab, _statusPivot);
                        instance.localPosition = new Vector3(0f, accumY, 0f);
                        Sprite sprite = _globalConfig.GetResourceSetValue<Sprite>(IroncladWar_GlobalConfig.ResourcePath.UI, statusAndIcon.StatusSprite);
                        SpriteRenderer spriteRenderer = instance.GetComponent<SpriteRenderer>();
                        Color currentColor = spriteRenderer.color;
                        currentColor.a = 1f;
                        spriteRenderer.color = currentColor;
                        spriteRenderer.sprite = sprite;
                        accumY += sprite.bounds.size.y + statusDist;
                        instance.localScale = scale;
                        SetSpriteSortingOrder(OrderInSquare.UIAboveUnits, square, spriteRenderer);
                    }
                }
            }
        }
        // The current array is recorded even when nothing was drawn, so an unchanged empty list
        // does not redraw.
        _lastFrameStatusEffects = current;
    }

    private void DespawnAllStatusIcons()
    {
        if (_statusPivot != null)
        {
            Utility.DespawnChildren(IW_GameConstants._uiPersistPoolName, _statusPivot);
        }
    }

    /// <summary>
    /// Builds a static head or arm image under another parent at the pivot's local position shifted
    /// by offsetX, either as an NGUI texture or as a sprite renderer; it returns without spawning
    /// if the sprite or the pivot is missing.
    /// </summary>
    public void CreateIdleFrame(bool useNGUI, bool isHead , Transform parent, Sprite sprite, float offsetX = 0)
    {
        FakeAwake();
        Transform pivot = _armPivot;
        string name = "Arm";
        if (isHead)
        {
            pivot = _headPivot;
            name = "Head";
        }
        if (sprite == null || pivot == null)
        {
            return;
        }
        Transform prefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_U2DSpriteRenderer);
        if (useNGUI)
        {
            prefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_NGUITexture);
        }
        Transform instance = Utility.Spawn(IW_GameConstants._uiPersistPoolName, prefab, parent);
        Vector3 position = pivot.localPosition;
        position.x += offsetX;
        instance.localPosition = position;
        instance.name = name;
        if (useNGUI)
        {
            IW_CardType.SetUITexture(instance, sprite);
        }
        else
        {
            SpriteRenderer spriteRenderer = instance.GetComponent<SpriteRenderer>();
            Color currentColor = spriteRenderer.color;
            currentColor.a = 1f;
            spriteRenderer.color = currentColor;
            spriteRenderer.sprite = sprite;
        }
    }

    /// <summary>
    /// Sets the shader's _Emission color on the body material and on any head or arm material that
    /// is currently captured.
    /// </summary>
    public void EmissionOrNot(Color color)
    {
        if (_marcherMaterial != null) {
            _marcherMaterial.SetColor("_Emission", color);
        }
        if (_headMaterial != null) {
            _headMaterial.SetColor("_Emission", color);
        }
        if (_armMaterial != null) {
            _armMaterial.SetColor("_Emission", color);
        }
    }

	/// <summary>
	/// If the marcher is disabled before a deploy callback destroyed the placement ghost, the ghost
	/// is removed here.
	/// </summary>
	void OnDisable()
	{
		if(_preview!=null)
		{
			GameObject.Destroy(_preview);
		}
	}
}
}
