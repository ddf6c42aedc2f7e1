/*
 * Keeps a timeline of scheduled effect animations for the battlefield. On each Update it drops
 * finished entries and starts any whose start time has arrived. Schedule stamps entries relative
 * to the time of the most recent Update, so Update must keep being called with the current time
 * for starts and expiries to advance. Starting an entry spawns its prefab from EffectsPool, sets
 * its sort order and sorting layer, and mirrors it when it faces left.
 */
using System.Linq;
using Impeller;
using PathologicalGames;
using UnityEngine;
using Sprite = Impeller.Sprite;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar {
  public class IW_AnimationBin {
    float lastUpdateTime;
    AlwaysMutableCollection<Item> timeline = new AlwaysMutableCollection<Item>();

    sealed class Item {
      readonly float StartTime;
      readonly IAnimatable<Sprite> Animation;
      public readonly IW_ComposedLayer Layer;
      public readonly Transform AnimationPrefab;
      public GameObject AnimationGo;
      public readonly Vector3 WorldPosition;

      public bool hasStarted;
      public bool facesLeft;
      public string stateName;
      public IW_Entity entity;
      public Maybe<Index2> square;

      public Item(float startTime, IAnimatable<Sprite> anim, IW_ComposedLayer layer,
        Transform animationPrefab, Vector3 worldPosition, bool facesLeft, string stateName, IW_Entity entity, Maybe<Index2> target) {
        StartTime = startTime;
        Animation = anim;
        Layer = layer;
        AnimationPrefab = animationPrefab;
        WorldPosition = worldPosition;
        this.hasStarted = false;
        this.facesLeft = facesLeft;
        this.stateName = stateName;
        this.entity = entity;
        this.square = target;
      }

      public bool HasStarted(float time) {
        return time >= StartTime;
      }

      /// <summary>
      /// An entry without an animation counts as done at once and is dropped by the next Update;
      /// otherwise its status is checked at the time elapsed since its start.
      /// </summary>
      public bool IsDone(float time) {
        if (Animation == null) {
          return true;
        }
        var status = Animation.GetStatus(time - StartTime);
        return (status != AnimationStatus.Playing);
      }

      public IW_LayerItem GetAt(float time) {
        return new IW_LayerItem(Layer);
      }
    }

    public void Schedule(float startTime,
      IW_ComposedLayer layer, IAnimatable<Sprite> anim = null) {
      // Start times are absolute: with the last update at 10.0, Schedule(0.5, ...) starts at 10.5.
      // Entries made here carry no prefab, so they never spawn a game object.
      timeline.Add(new Item(
        lastUpdateTime + startTime, anim, layer,
        null, Vector3.zero, false, string.Empty, null, Maybe.Nothing));
    }

    bool IsAnimationDone(Item item) {
      return item.IsDone(lastUpdateTime);
    }

    public void Update(float currentTimeInSeconds) {
      // Expiry is judged at the previous update's time, before lastUpdateTime advances;
      // CommitChanges applies the removal before the timeline is copied.
      timeline.RemoveWhere(IsAnimationDone);
      timeline.CommitChanges();

      lastUpdateTime = currentTimeInSeconds;

      // Entries are walked in the copied array from last to first.
      var flushed = timeline.ToArray();

      for (var i = flushed.Length - 1; i >= 0; --i) {
        var item = flushed[i];

        // hasStarted ensures each entry starts only once, even though it stays on the timeline
        // until it is done.
        if ((!item.hasStarted) && (item.HasStarted(lastUpdateTime))) {
          item.hasStarted = true;

          // Spawn our prefab!
          var prefab = item.AnimationPrefab;
          if (prefab == null) {
            return;
          }
          var go = PoolManager.Pools["EffectsPool"].Spawn(prefab);
          item.AnimationGo = go.gameObject;
          go.position = item.WorldPosition;

          // This is a copy of the prefab's scale; negating x mirrors the spawned effect for
          // left-facing entries and leaves the prefab unchanged.
          var scale = item.AnimationPrefab.transform.localScale;

          var spriteType = go.GetComponent<SpriteRenderer>();
          if (spriteType == null) {
            return;
          }
          // The sort order comes from the layer and optional square. The sorting layer name is the
          // layer enum's name, so it has to match a Unity sorting layer.
          var sortOrder = IW_ComposedLayer.GetSortOrder(item.Layer.Layer, item.square);

          spriteType.sortingOrder = sortOrder;
          spriteType.sortingLayerName = item.Layer.Layer.ToString();

          if (item.facesLeft) {
            scale.x *= -1;
          }
          go.localScale = scale;
        }
      }
    }

    public void Clear() {
      timeline.RemoveAll();
    }
  }
}
