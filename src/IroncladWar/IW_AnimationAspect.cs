/*
 * Drives the on-screen animation of one battlefield marcher. It keeps a composed hotspot animation
 * plus per-hotspot equipment objects, and routes variant requests through Play to the equipment,
 * the base animation and any Unity Animators. When a variant has a light counterpart, Play also
 * schedules a separate light-effect animation through the population's AnimationBin. Health
 * reported through TellCurrentHealth picks alternate variants from the primary card's health-state
 * table. Once a burning animation is set it takes over both playback and status, and GetStatus
 * offsets every query time by detachTime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Impeller;
using Sprite = Impeller.Sprite;
using Vector2 = Impeller.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar {
  public class IW_AnimationAspect : IAnimatable<Sprite> {
    /// <summary>
    /// Entry point for generic animation code; it always asks for the in-game sprite with its
    /// shadow.
    /// </summary>
    Sprite IAnimatable<Sprite>.GetAt(float time) {
      return GetAt(time, gameHasStarted: true, includeShadow: true);
    }

    readonly IW_Population Population;
    public GameObject marcherGo;
    public Transform marcherTrans;
    public Transform2 Transform { get; private set; }
    readonly Impeller.HotspotGlueAnimation Animation;

    /// <summary>
    /// Deploying is the starting state; while in it, LanePosition reports the deploy end row
    /// instead of the current Y.
    /// </summary>
    enum AnimState {
      Normal,
      Deploying,
      Detatched
    }

    readonly IW_CardType primaryCard;

    AnimState State = AnimState.Deploying;
    /// <summary>
    /// Maps each heavy variant to its light-effect counterpart; a variant without an entry, such as
    /// Reload, gets no light animation.
    /// </summary>
    static readonly SortedList<AnimationVariant, AnimationVariant> LightVariants;
    readonly Dictionary<HotspotID, GameObject> equipments = new Dictionary<HotspotID, GameObject>();

    /// <summary>
    /// -1 is a sentinel, so the first TellCurrentHealth call with any non-negative health counts as
    /// a change.
    /// </summary>
    int lastHealth = -1;

    readonly Impeller.AnimationQueue<Transform2> transformAnim = new Impeller.AnimationQueue<Transform2>(default(Transform2));

    float reverseTimeDuration = -1;
    /// <summary>
    /// When set, this replaces the normal animation: Play only changes its variant and GetStatus
    /// reports from it.
    /// </summary>
    Maybe<IAnimatable<Sprite>> burningAnimation = Maybe.Nothing;

    bool returnToDefaultVariant = true;

    Maybe<Sprite> overrideShadowFromPart = Maybe.Nothing;

    Transform previewTrans;
    float nextFidgetTime;
    float lastUpdateTime;

    float reverseStartTime = 0;
    /// <summary>
    /// Positive once the marcher has detached. From then on Play ignores every request, and
    /// GetStatus shifts each query forward by this amount.
    /// </summary>
    float detachTime = 0;

    IW_Entity marcher;
    Vector3 startPos1;
    readonly Vector2 deployEndPosition;

    bool freezeAnim;

    /// <summary>
    /// Set by EjectPrimaryEquipmentAfterAnimation and cleared by PurgePrimaryEquipmentIfDone once
    /// the primary equipment stops playing.
    /// </summary>
    bool removePrimaryEquipAfterAnimation;

    WeakReference attachedEntity;

    static IW_AnimationAspect() {
      // SortedList orders keys with AnimationVariant's default comparer, and Add throws on a
      // duplicate key, so each base variant may appear only once.
      var d = new SortedList<AnimationVariant, AnimationVariant>();
      d.Add(IW_AnimationVariants.Attack, IW_AnimationVariants.AttackLight);
      d.Add(IW_AnimationVariants.Attack2, IW_AnimationVariants.Attack2Light);
      d.Add(IW_AnimationVariants.Deploy, IW_AnimationVariants.DeployLight);
      d.Add(IW_AnimationVariants.Walk, IW_AnimationVariants.WalkLight);
      d.Add(IW_AnimationVariants.Walk2, IW_AnimationVariants.Walk2Light);
      d.Add(IW_AnimationVariants.Ascend, IW_AnimationVariants.AscendLight);
      d.Add(IW_AnimationVariants.Descend, IW_AnimationVariants.DescendLight);
      d.Add(IW_AnimationVariants.Armored, IW_AnimationVariants.ArmoredLight);
      LightVariants = d;
    }

    /// <summary>
    /// Returns a pooled preview marcher to MarchersPool in its neutral look (animator re-enabled,
    /// opaque white tint, x scale 1) so the next spawn starts from it, then leaves the deploying
    /// state.
    /// </summary>
    private void DespawnPreview() {
      var pan = previewTrans.GetComponent<Animator>();
      if (pan != null) {
        pan.enabled = true;
      }

      var psprite = previewTrans.GetComponent<SpriteRenderer>();
      if (psprite != null) {
        var c = Color.white;
        c.a = 1f;
        psprite.color = c;
      }

      var plsc = previewTrans.localScale;
      plsc.x = 1f;
      previewTrans.localScale = plsc;

      PathologicalGames.PoolManager.Pools["MarchersPool"].Despawn(previewTrans);
      State = AnimState.Normal;
    }

    /// <summary>
    /// During deployment the row comes from deployEndPosition. Grid lookups such as the light layer
    /// in ScheduleLightAnimationFor therefore use the lane the marcher is arriving in, not its
    /// mid-animation height.
    /// </summary>
    public Vector2 LanePosition {
      get {
        return new Vector2(Transform.Position.X,
          State != AnimState.Deploying ? Transform.Position.Y : deployEndPosition.Y);
      }
    }

    public AnimationVariant Variant {
      get { return Animation.Variant; }
      set { Animation.Variant = value; }
    }

    /// <summary>Expensive, does not return copy of collection.</summary>
    public IEnumerable<AnimationVariant> AllVariants {
      get { return Animation.AllVariants; }
    }

    public Vector3 GetHotspot1(HotspotID spot) {
      // Hotspots are child transforms named after the HotspotID; a missing child is logged and
      // yields the world origin instead of throwing.
      var nextPosPivot = marcherTrans.FindChild(spot.Name);

      if (nextPosPivot == null) {
        Debug.Log("Pivot " + spot.Name + " is missing!");
        return Vector3.zero;
      }

      return nextPosPivot.position;
    }

    public Animator GetAnimator(HotspotID spot) {
      // Base resolves to the marcher's own object. When marcherTrans is null, Base falls back to
      // the equipment dictionary like any other hotspot, and an unknown spot yields null.
      if (spot == HotspotID.Base && marcherTrans != null) {
        return marcherTrans.GetComponent<Animator>();
      }

      GameObject part;
      if (equipments.TryGetValue(spot, out part)) {
        return part.GetComponent<Animator>();
      }
      return null;
    }

    public GameObject GetHotspotGo(HotspotID spot) {
      if (spot == HotspotID.Base && marcherTrans != null) {
        return marcherTrans.gameObject;
      }

      GameObject part;
      if (equipments.TryGetValue(spot, out part)) {
        return part;
      }
      return null;
    }

    public Animator GetLightAnimator(HotspotID spot) {
      var go = GetHotspotGo(spot);
      if (go == null) {
        return null;
      }

      // Light effects live on a child named "Light" under the hotspot's object.
      var light = go.transform.FindChild("Light");
      if (light == null) {
        return null;
      }

      return light.GetComponent<Animator>();
    }

    public void Play(HotspotID spot, AnimationVariant variant, float lightAnimDuration = -1f) {
      // No animation allowed once a piece has detached.
      if (detachTime > 0) {
        return;
      }

      // A burning animation takes the whole request: only its variant changes, and Die also plays
      // the disintegrate sound.
      if (burningAnimation.HasValue) {
        burningAnimation.Value.Variant = variant;
        if (variant == IW_AnimationVariants.Die) {
          Sounds.Death.Disintegrate.Play();
        }
        return;
      }

      var equipment = Animation.Get(spot);
      if (equipment.HasValue) {
        equipment.Value.Variant = variant;
      }

      // Light effects are scheduled for the requested spot and, for a non-base spot, for the base
      // as well, so body and equipment both get one.
      ScheduleLightAnimationFor(spot, variant, lightAnimDuration);

      if (spot != HotspotID.Base) {
        ScheduleLightAnimationFor(HotspotID.Base, variant, lightAnimDuration);
      }

      // The health-state table may substitute this variant; with no mapping, the requested variant
      // is used unchanged.
      Animation.Variant = GetHealthStateVariant(variant, lastHealth).Or(variant);

      var animator = GetAnimator(spot);
      if (animator != null) {
        // Restarts the Unity state named after the variant on layer 0 from normalized time 0, so a
        // repeated request replays from the beginning.
        animator.Play(variant.Name, 0, 0f);
      }

      AnimationVariant lightVariant;
      // Only variants listed in LightVariants also drive the child Light animator.
      if (!LightVariants.TryGetValue(variant, out lightVariant)) {
        return;
      }

      animator = GetLightAnimator(spot);
      if (animator != null) {
        animator.Play(lightVariant.Name, 0, 0f);
      }
    }

    public Maybe<IAnimatable<Sprite>> GetEquipment(HotspotID spot) {
      return Animation.Get(spot);
    }

    public void EjectPrimaryEquipmentAfterAnimation() {
      // Does nothing when there is no primary equipment, so the flag is never set with nothing to
      // remove.
      if (Animation.Get(HotspotID.Primary).HasValue) {
        removePrimaryEquipAfterAnimation = true;
      }
    }

    public void TellCurrentHealth(int health, bool disableIdleSteam) {
      // Example: health drops from 10 to 4. If the Switch mapping for 4 differs from the one for
      // 10, the base variant changes at once; otherwise only lastHealth is updated.
      if (health != lastHealth) {
        var newV = GetHealthStateVariant(IW_AnimationVariants.Switch, health);

        if (newV.HasValue && newV != GetHealthStateVariant(IW_AnimationVariants.Switch, lastHealth)) {
          // Swap to specified animation!
          Animation.Variant = newV.Value;
        }

        lastHealth = health;
      }
    }

    Maybe<AnimationVariant> GetHealthStateVariant(AnimationVariant variant, Int32 health) {
      // With no health-state events there is nothing to substitute.
      if (!primaryCard.Marcher.HealthStateAnimations.HasEvents) {
        return Maybe.Nothing;
      }
      Event<SortedList<AnimationVariant, AnimationVariant>> eventBefore;
      Event<SortedList<AnimationVariant, AnimationVariant>> eventAfter;

      primaryCard.Marcher.HealthStateAnimations.GetEventsBracketing(
        health, out eventBefore, out eventAfter
      );

      // GetEventsBracketing supplies the events around this health. Once health reaches the later
      // event's Time, that event's map applies instead of the earlier one.
      if (health >= eventAfter.Time) {
        eventBefore = eventAfter;
      }

      AnimationVariant newVariant;

      // Each event maps a requested variant to its replacement; an unmapped variant yields
      // Nothing, so callers keep their own.
      if (!eventBefore.State.TryGetValue(variant, out newVariant)) {
        return Maybe.Nothing;
      }

      return Maybe.Just(newVariant);
    }

    void ScheduleLightAnimationFor(HotspotID spot, AnimationVariant variant, float durationOverride = -1) {
      var lightAnimOffset = Vector2.Zero;
      AnimationVariant lightVariant;

      if (!LightVariants.TryGetValue(variant, out lightVariant)) {
        return;
      }

      // The light animation comes from one of two sources. If the base animation is an adaptor
      // over a ZIAnim, a clone set to the light variant is used, which leaves the live base
      // animation's variant alone. Otherwise the equipment at spot must be an AnimationSelector.
      // Either route returns quietly when the light variant is unavailable.
      var primaryAnimation = Animation.Get(HotspotID.Base);
      var primaryAdaptor = primaryAnimation.Value as AnimationExtensions.AnimAdaptor;

      Maybe<IAnimatable<Sprite>> spotAnimation = new Maybe<IAnimatable<Sprite>>(null);

      // On this branch spotAnimation is a clone of the base animation set to the light variant.
      if (primaryAdaptor != null) {
        var anim = primaryAdaptor.Animation as ZIAnim;
        if (anim == null || !anim.AllVariants.Contains(lightVariant)) {
          return;
        }

        var primaryAnim = anim.Clone();
        primaryAnim.Variant = lightVariant;
        spotAnimation = Maybe.Just((IAnimatable<Sprite>)primaryAnim);
      } else {
        var primaryEquip = Animation.Get(spot);

        if (!primaryEquip.HasValue) {
          return;
        }

        var equipAnim = primaryEquip.Value as AnimationSelector;

        if (equipAnim == null) {
          return;
        }

        spotAnimation = equipAnim.Get(lightVariant);
        lightAnimOffset = Animation.GetHotspot(spot);
      }

      // Light effects go on their own battlefield layer, at the grid cell nearest the marcher's
      // lane position.
      var layer = new IW_ComposedLayer(
        BattlefieldLayer.MarcherLightEffects,
        BattlefieldWidget.GetGridIndexClosestTo(LanePosition)
      );
      IAnimatable<Sprite> modifiedAnim;
      // A positive override rewraps the light animation with that duration; the default -1 keeps
      // the animation as it is.
      if (durationOverride > 0) {
        modifiedAnim = spotAnimation.Value.WithDuration<Sprite>(durationOverride);
      } else {
        modifiedAnim = spotAnimation.Value;
      }

      // A start offset of 0 makes the bin start this at its most recent update time.
      Population.AnimationBin.Schedule(0, layer, modifiedAnim);
    }

    void PurgePrimaryEquipmentIfDone(float time) {
      if (!removePrimaryEquipAfterAnimation) {
        return;
      }

      var equipment = Animation.Get(HotspotID.Primary);

      if (!equipment.HasValue) {
        return;
      }

      // While the equipment is still playing, keep waiting; removal happens on the first call
      // after it finishes.
      if (equipment.Value.GetStatus(time) == AnimationStatus.Playing) {
        return;
      }

      Animation.Remove(HotspotID.Primary);
      removePrimaryEquipAfterAnimation = false;
    }

    bool IsTransforming(float time) {
      return transformAnim.GetStatus(time) == AnimationStatus.Playing;
    }

    public AnimationStatus GetStatus(float time) {
      if (burningAnimation.HasValue) {
        // A burning animation left on the Default variant reports Unknown instead of a playing or
        // finished state.
        return burningAnimation.Value.Variant == IW_AnimationVariants.Default
         ? AnimationStatus.Unknown
         : burningAnimation.Value.GetStatus(time + detachTime);
      }
      // Order of checks: an active transform animation makes the result Playing. Next, the Default
      // and Fidget variants are reported Done regardless of playback. Otherwise the composed
      // animation decides.
      return IsTransforming(time + detachTime)
        ? AnimationStatus.Playing
        : Animation.Variant == AnimationVariant.Default || Animation.Variant == IW_AnimationVariants.Fidget
        ? AnimationStatus.Done
        : Animation.GetStatus(time + detachTime);
    }

    public Sprite GetAt(float time, bool includeShadow, bool gameHasStarted) {
      return null;
    }
  }
}
