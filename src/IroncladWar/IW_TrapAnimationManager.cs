/*
 * Spawns a trap's prefab on one battlefield square and sequences its sprite animations through a
 * queue of groups. Setting State on a client or preview manager makes the trap type enqueue
 * animation groups. Clearing State also appends a null end marker. Update advances a running clock
 * and drops the front group once none of its animations is still playing. The manager never
 * removes the last group, so that group stays visible.
 */
using System.Collections.Generic;
using System.Linq;
using Impeller;
using UnityEngine;
using Animator = UnityEngine.Animator;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar
{
	public sealed class IW_TrapAnimationManager
	{
		public bool IsPreview;
		/// <summary>
		/// Each element is a group of animations that play together. A null element is an end
		/// marker added by SetEnd.
		/// </summary>
		private readonly Queue<IW_TrapAnimation[]> AnimQueue;

		public IroncladWar_TrapMortar trapMortar;
		public IroncladWar_TrapFlame trapFlame;
		public IroncladWar_TrapGoldVein trapGoldVein;
		public IroncladWar_TrapFlag trapFlag;
		public IroncladWar_TrapShieldGenerator trapShieldGenerator;
		public enum ClientOrServer
		{
			Client,
			Server
		}

		/// <summary>
		/// Animations are queued only on Client or preview managers, so the Server default keeps
		/// the queue empty unless IsPreview is set.
		/// </summary>
		public ClientOrServer clientOrServer = ClientOrServer.Server;

		public Animator Trap_ArtilleryMarkerAnim;

		/// <summary>
		/// Running sum of the seconds passed to Update. Enqueue stamps it as each group's start
		/// time.
		/// </summary>
		private float lastUpdateTime;
		public readonly Index2 Square;
		private Maybe<IW_TrapState> state;

		/// <summary>
		/// IsPreview must be set before State. The State setter reads it and, for a preview,
		/// enqueues the initial state animations during construction.
		/// </summary>
		public IW_TrapAnimationManager(Index2 square, bool isPreview, Maybe<IW_TrapState> state)
		{
		    Square = square;
			IsPreview = isPreview;
			AnimQueue = new Queue<IW_TrapAnimation[]>();
			State = state;
		}

		/// <summary>
		/// This overload leaves state unassigned and runs no State setter, so no animations are
		/// enqueued at construction.
		/// </summary>
		public IW_TrapAnimationManager(Index2 square, ClientOrServer clientOrServer)
		{
			Square = square;
			AnimQueue = new Queue<IW_TrapAnimation[]>();
			this.clientOrServer = clientOrServer;
		}


		public Transform CreateTrap(Transform trapPrefab)
		{

			// The position is the centre of this square's region on the battlefield widget and is
			// applied as a local position under the chosen parent.
			Vector3 position = IW_Creator.Instance().BattlefieldWidget.GetRegionOfGridIndex(Square, false).center;
			Transform parentTransform = IW_Creator.Instance().BattlefieldWidget.BackgroundTrans;
			Transform instance = null;
			// Preview traps go under the mission preview container from the UI persistent pool.
			// Battlefield traps go under the background from the effect pool.
			if (IsPreview)
			{
				parentTransform = IW_Creator.Instance().MissionPreview.SpawnContainer;
				instance = Utility.Spawn(IW_GameConstants._uiPersistPoolName, trapPrefab, parentTransform);
			}
			else
			{
				instance = Utility.Spawn(IW_GameConstants._effectPoolName, trapPrefab, parentTransform);
			}

		
			instance.localPosition = position;
			// Passing true includes inactive children, so renderers enabled later also land on the
			// small-square-object sorting layer.
			SpriteRenderer[] spriteRenderers = instance.GetComponentsInChildren<SpriteRenderer>(true);
			for (int i = 0; i < spriteRenderers.Length; i++)
			{	
				spriteRenderers[i].sortingLayerName = SortingLayer.SmallSquareObject.ToString();
			}
			return instance;
		}

		/// <summary>
		/// Resolves the prefab for Flag, GoldVein or ShieldGenerator from the global config, spawns
		/// it and gives that component its back and front sort orders. The mortar and flame fields
		/// are not set here.
		/// </summary>
		public void CreateTrap(OrderInSquare backOrderInSquare, OrderInSquare frontOrderInSquare, IW_TrapTypes.ID id)
		{
			// Both orders are derived from this square, so traps on different squares get their
			// own sort ranges.
			int sortOrderBack = IW_SquareOrder.GetOrder((int) backOrderInSquare, Square);
			int sortOrderFront = IW_SquareOrder.GetOrder((int) frontOrderInSquare, Square);
			
			Transform trap = null;
			switch (id)
			{
				case IW_TrapTypes.ID.Flag:
					trap = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Trap, IroncladWar_GlobalConfig.ResourceKey.Trap_Flag);
					break;
				case IW_TrapTypes.ID.GoldVein:
					trap = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Trap, IroncladWar_GlobalConfig.ResourceKey.Trap_GoldVein);
					break;
				case IW_TrapTypes.ID.ShieldGenerator:
					trap = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Trap, IroncladWar_GlobalConfig.ResourceKey.Trap_ShieldGenerator);
					break;
				default:
					break;
			}

			Transform instance = CreateTrap(trap);
	
			switch (id)
			{
				case IW_TrapTypes.ID.Flag:
					trapFlag = instance.GetComponent<IroncladWar_TrapFlag>();
					trapFlag.SetSortOrders(sortOrderBack, sortOrderFront);
					break;
				case IW_TrapTypes.ID.GoldVein:
					trapGoldVein = instance.GetComponent<IroncladWar_TrapGoldVein>();
					trapGoldVein.SetSortOrders(sortOrderBack, sortOrderFront);
					break;
				case IW_TrapTypes.ID.ShieldGenerator:
					trapShieldGenerator = instance.GetComponent<IroncladWar_TrapShieldGenerator>();
					trapShieldGenerator.SetSortOrders(sortOrderBack, sortOrderFront);
					break;
				default:
					break;
			}
		}

		public Maybe<IW_TrapState> State
		{
			get { return this.state; }
			set
			{
				// The trap type may not change between two present states. Switching to or from
				// Nothing is always allowed.
				Verify.Expect(!this.state.HasValue || !value.HasValue || this.state.Value.Type == value.Value.Type, "Unexpected trap type change!");


				if (this.clientOrServer == ClientOrServer.Client || IsPreview)
				{
					if (value.HasValue)
					{
						value.Value.Type.EnqueueStateAnimations(this, value);
					}
					else
					{
						// When clearing, the old type gets the chance to enqueue exit animations,
						// which receive Nothing as the new state. The end marker is appended after
						// them.
						if (this.state.HasValue)
							this.state.Value.Type.EnqueueStateAnimations(this, value);
						SetEnd();
					}
				}
			
				this.state = value;
			}
		}

		public void Enqueue(params IW_TrapAnimation[] anims)
		{
			Verify.Require(anims != null && anims.Count() > 0, "No animations passed to render for a TrapInstance!");
			// Every animation in the group gets the current clock value as its start, so timing
			// runs from when the group was queued, not from when it reaches the front.
			AnimQueue.Enqueue(anims.Select(ta => ta.WithStartTime(lastUpdateTime)).ToArray());
		}

		public void SetEnd()
		{
			AnimQueue.Enqueue(null);
		}

		public void Update(float time)
		{
			lastUpdateTime += time;
			// At most one group is removed per call, and only when another is waiting. For
			// example, a group queued at 2.0 is checked at clock 3.5 with elapsed time 1.5 for
			// each animation.
			if (AnimQueue.Count > 1 && AnimQueue.Peek().All(ta => ta.Animation.GetStatus(lastUpdateTime - ta.StartTime) != AnimationStatus.Playing))
				AnimQueue.Dequeue();

			// Leading end markers are stripped, so a cleared trap's queue can empty completely.
			while (AnimQueue.Count > 0 && AnimQueue.Peek() == null)
				AnimQueue.Dequeue();
		}
	}

}
