/*
 * Builds and plays the battlefield's visual and audio effects for game events. Play is the hub: it
 * takes an animation event, a grid square and an optional unit. For a unit it first plays unit
 * sprite variants and schedules sounds, often rewriting the event into an infantry or ironclad
 * variant. It then looks the final event up in FloatingAnimations and hands the matching pooled
 * effect prefab to Schedule. A local time value delays sounds and the final effect together. Other
 * helpers spawn one-off effects, timed sound bursts, lasting ground marks, and map game enums onto
 * sound handles, animation variants and hotspots.
 */
using System;
using System.Collections.Generic;
using Impeller;
using UnityEngine;
using Random = UnityEngine.Random;
using Sprite = Impeller.Sprite;
using Vector2 = Impeller.Vector2;
using Vector3 = UnityEngine.Vector3;
using System.Linq;
using DG.Tweening;

// ReSharper disable PossibleNullReferenceException

namespace IroncladWar
{
	/// <summary>
	/// Holds only readonly tables and static methods. The extension methods let callers turn cards,
	/// animations and equipment slots into the values that the sprite and sound code expect.
	/// </summary>
	public static class IW_Animations
	{
		/// <summary>
		/// Each movement curve is a PathInterpolator built from a start point and one eased
		/// segment. The unit curves differ only in those two x values: here 0.15 and 0.75, against
		/// 0.01 and 0.9 for grenadiers or 0.01 and 0.95 for conscripts and voltigeurs.
		/// </summary>
		public static readonly InterpFunc ZouaveMoveInterp = new PathInterpolator(new PathInterpolator.SegmentList
		{
			new Vector2(0.15f, 0),
			{new Vector2(0.75f, 1), InterpFuncs.EaseInOut}
		}).Interpolate;

		public static readonly InterpFunc GrenadierMoveInterp = new PathInterpolator(new PathInterpolator.SegmentList
		{
			new Vector2(0.01f, 0),
			{new Vector2(0.9f, 1), InterpFuncs.EaseInOut}
		}).Interpolate;

		public static readonly InterpFunc ConscriptMoveInterp = new PathInterpolator(new PathInterpolator.SegmentList
		{
			new Vector2(0.01f, 0),
			{new Vector2(0.95f, 1), InterpFuncs.EaseInOut}
		}).Interpolate;

		public static readonly InterpFunc FieldMedicMoveInterp = new PathInterpolator(new PathInterpolator.SegmentList
		{
			new Vector2(0.01f, 0),
			{new Vector2(0.75f, 1), InterpFuncs.EaseInOut}
		}).Interpolate;

		public static readonly InterpFunc SousLieutenantMoveInterp = new PathInterpolator(new PathInterpolator.SegmentList
		{
			new Vector2(0.01f, 0),
			{new Vector2(0.85f, 1), InterpFuncs.EaseInOut}
		}).Interpolate;

		public static readonly InterpFunc VoltigeurMoveInterp = new PathInterpolator(new PathInterpolator.SegmentList
		{
			new Vector2(0.01f, 0),
			{new Vector2(0.95f, 1), InterpFuncs.EaseInOut}
		}).Interpolate;

		/// <summary>
		/// Unlike the other curves, this eased segment ends at x 1, so the easing runs to the very
		/// end of the path.
		/// </summary>
		public static readonly InterpFunc JetpackMoveInterp = new PathInterpolator(new PathInterpolator.SegmentList
		{
			new Vector2(0.15f, 0),
			{new Vector2(1, 1), InterpFuncs.EaseInOut}
		}).Interpolate;

		public static readonly IAnimatable<Sprite> WhiteFlash = null;

		static readonly IAnimatableType<Sprite> BigDeathExplosion = null;

		/// <summary>
		/// A time-keyed group whose entries take a (population, visual effects) tuple. The death
		/// sound starts at 0 s. Three blasts follow at 2.375, 2.625 and 3.083 s, offset left, right
		/// and down. Each blast is paired with an entry at the same time that shakes the camera,
		/// plays the auxiliary explosion sound and may flash the screen.
		/// </summary>
		public static readonly IAnimatableType<Sprite> WarehouseSentryDeath = new AnimationGroupType<Tuple<IW_Population, IW_IBattlefieldVisualEffects>>
		{
			{0, tup => tup.Item1.ScheduleSound(0, Sounds.Death.WarehouseSentry)},

			{2.375f, BigDeathExplosion.WithTransform(new Vector2(-30, 0))},
			{
				2.375f, tup =>
				{
					tup.Item2.ShakeCameraGently();
					tup.Item1.ScheduleSound(0, Sounds.Death.Ironclad.Auxiliary);
					// The flash is read from settings when the entry runs, not when the group is
					// built, so changing the setting affects deaths already in progress.
					if (IW_GameGlobal.Settings.EnableScreenFlash)
						tup.Item1.AnimationBin.Schedule(0,
							new IW_ComposedLayer(BattlefieldLayer.WhiteFlash),
							WhiteFlash);
				}
			},

			{2.625f, BigDeathExplosion.WithTransform(new Vector2(30, 0))},
			{
				2.625f, tup =>
				{
					tup.Item2.ShakeCameraGently();
					tup.Item1.ScheduleSound(0, Sounds.Death.Ironclad.Auxiliary);
					if (IW_GameGlobal.Settings.EnableScreenFlash)
						tup.Item1.AnimationBin.Schedule(0,
							new IW_ComposedLayer(BattlefieldLayer.WhiteFlash),
							WhiteFlash);
				}
			},

			{3.083f, BigDeathExplosion.WithTransform(new Vector2(0, -50))},
			{
				3.083f, tup =>
				{
					tup.Item2.ShakeCameraGently();
					tup.Item1.ScheduleSound(0, Sounds.Death.Ironclad.Auxiliary);
					if (IW_GameGlobal.Settings.EnableScreenFlash)
						tup.Item1.AnimationBin.Schedule(0,
							new IW_ComposedLayer(BattlefieldLayer.WhiteFlash),
							WhiteFlash);
				}
			}
		};

		/// <summary>
		/// Nine explosions at roughly one-third-second steps, placed in a ring around the unit and
		/// ending at its center (0, 0) at 2.66 s. Only the first seven, up to 2 s, are paired with
		/// a camera shake.
		/// </summary>
		public static readonly IAnimatableType<Sprite> DmitryDeath = new AnimationGroupType<Tuple<IW_Population, IW_IBattlefieldVisualEffects>>
		{
			{0, BigDeathExplosion.WithTransform(new Vector2(-30, 0))},
			{0, tup => { tup.Item2.ShakeCameraGently(); }},
			{0.33f, BigDeathExplosion.WithTransform(new Vector2(30, 0))},
			{0.33f, tup => { tup.Item2.ShakeCameraGently(); }},
			{0.66f, BigDeathExplosion.WithTransform(new Vector2(0, -50))},
			{0.66f, tup => { tup.Item2.ShakeCameraGently(); }},
			{1f, BigDeathExplosion.WithTransform(new Vector2(0, 30))},
			{1f, tup => { tup.Item2.ShakeCameraGently(); }},

			{1.33f, BigDeathExplosion.WithTransform(new Vector2(20, 20))},
			{1.33f, tup => { tup.Item2.ShakeCameraGently(); }},
			{1.66f, BigDeathExplosion.WithTransform(new Vector2(20, -20))},
			{1.66f, tup => { tup.Item2.ShakeCameraGently(); }},
			{2, BigDeathExplosion.WithTransform(new Vector2(-20, -20))},
			{2, tup => { tup.Item2.ShakeCameraGently(); }},
			{2.33f, BigDeathExplosion.WithTransform(new Vector2(-20, 20))},

			{2.66f, BigDeathExplosion.WithTransform(new Vector2(0, 0))}
		};

		/// <summary>
		/// Lists the events that end in a spawned effect: Play stops early for any event not listed
		/// here. Entries mapped to None still pass the lookup, so they still get the sound switch
		/// and a Schedule call. Schedule then does nothing when the resolved prefab is null.
		/// Several variants share a prefab; for example, generic and large hits on infantry both
		/// use the large infantry hit effect.
		/// </summary>
		static readonly Dictionary<Animation, IroncladWar_GlobalConfig.ResourceKey> FloatingAnimations = new Dictionary<Animation, IroncladWar_GlobalConfig.ResourceKey>
		{
			{Animation.UnitDiesByTrample, IroncladWar_GlobalConfig.ResourceKey.Effect_BloodsExplosion},
			{Animation.UnitEscapes, IroncladWar_GlobalConfig.ResourceKey.None},
			{Animation.UnitReloads, IroncladWar_GlobalConfig.ResourceKey.Effect_Reloading},
			{Animation.IroncladHealedByAction, IroncladWar_GlobalConfig.ResourceKey.Effect_Repair},
			{Animation.InfantryHealedByAction, IroncladWar_GlobalConfig.ResourceKey.Effect_Repair},
			{Animation.UnitHitGenerically_InfantryVariant, IroncladWar_GlobalConfig.ResourceKey.Effect_InfantryHitLarge},
			{Animation.UnitHitGenerically_IroncladVariant, IroncladWar_GlobalConfig.ResourceKey.Effect_IroncladHitLarge},
			{Animation.UnitHitLarge_InfantryVariant, IroncladWar_GlobalConfig.ResourceKey.Effect_InfantryHitLarge},
			{Animation.UnitHitLarge_IroncladVariant, IroncladWar_GlobalConfig.ResourceKey.Effect_IroncladHitLarge},
			{Animation.UnitDeflectsHit_InfantryVariant, IroncladWar_GlobalConfig.ResourceKey.Effect_InfantryMiss},
			{Animation.UnitDeflectsHit_IroncladVariant, IroncladWar_GlobalConfig.ResourceKey.Effect_Ricochet},
			{Animation.UnitDeflectsHitViaInvulnerability, IroncladWar_GlobalConfig.ResourceKey.Effect_DmitryDeflect},
			{Animation.UnitHitByExplosion, IroncladWar_GlobalConfig.ResourceKey.Effect_SurplusExplosion},
			{Animation.UnitHitByRocket, IroncladWar_GlobalConfig.ResourceKey.Effect_HitByRocket},
			{Animation.UnitHitByGrapeshot, IroncladWar_GlobalConfig.ResourceKey.Effect_SurplusExplosion},
			{Animation.UnitHitByArrow_Infantry, IroncladWar_GlobalConfig.ResourceKey.Effect_InfantryArrowHit},
			{Animation.UnitHitByArrow_Ironclad, IroncladWar_GlobalConfig.ResourceKey.Effect_IroncladArrowHit},
			{Animation.UnitHitByTomahawk, IroncladWar_GlobalConfig.ResourceKey.None},
			{Animation.UnitHitByArtillery, IroncladWar_GlobalConfig.ResourceKey.Effect_ArtilleryHit},
			{Animation.UnitHitByGrenade, IroncladWar_GlobalConfig.ResourceKey.Effect_GrenadeHit},
			{Animation.UnitHitByDmitryFlyby, IroncladWar_GlobalConfig.ResourceKey.Effect_SurplusExplosion},
			{Animation.UnitBuffed, IroncladWar_GlobalConfig.ResourceKey.Effect_Buff},
			{Animation.UnitDebuffed, IroncladWar_GlobalConfig.ResourceKey.Effect_Debuff},
			{Animation.UnitBuffedByMusic, IroncladWar_GlobalConfig.ResourceKey.Effect_MusicBuff},
			{Animation.UnitAffectedByVinVitae, IroncladWar_GlobalConfig.ResourceKey.None},
			{Animation.UnitGrantsAP, IroncladWar_GlobalConfig.ResourceKey.Effect_GainAP},
			{Animation.UnitGrantsCard, IroncladWar_GlobalConfig.ResourceKey.Effect_GainAP},
			{Animation.UnitHitBySawdust, IroncladWar_GlobalConfig.ResourceKey.Effect_Debuff},
			{Animation.UnitEquipsPrimary, IroncladWar_GlobalConfig.ResourceKey.Effect_EquipPrimary},
			{Animation.UnitUnequipsPrimary, IroncladWar_GlobalConfig.ResourceKey.Effect_EquipPrimary},
			{Animation.UnitEquipsSecondary, IroncladWar_GlobalConfig.ResourceKey.Effect_EquipSecondary},
			{Animation.UnitUnequipsSecondary, IroncladWar_GlobalConfig.ResourceKey.Effect_EquipSecondary},
			{Animation.ArtilleryMarker, IroncladWar_GlobalConfig.ResourceKey.Effect_ArtilleryMarker},
			{Animation.Ping, IroncladWar_GlobalConfig.ResourceKey.None},
			{Animation.Tumbleweed, IroncladWar_GlobalConfig.ResourceKey.None}
		};

		/// <summary>
		/// True means the effect is moved to the unit's HitPosition and mirrored when the unit's
		/// sprite is flipped. This table holds exactly the same keys as FloatingAnimations, which
		/// matters because Play reads it with the indexer right after that lookup succeeds. A key
		/// added to one table but not the other would throw there.
		/// </summary>
		static readonly Dictionary<Animation, bool> FloatingAnimationsSettings = new Dictionary<Animation, bool>
		{
			{Animation.UnitDiesByTrample, false},
			{Animation.UnitEscapes, false},
			{Animation.UnitReloads, false},
			{Animation.IroncladHealedByAction, false},
			{Animation.InfantryHealedByAction, false},
			{Animation.UnitHitGenerically_InfantryVariant, true},
			{Animation.UnitHitGenerically_IroncladVariant, true},
			{Animation.UnitHitLarge_InfantryVariant, true},
			{Animation.UnitHitLarge_IroncladVariant, true},
			{Animation.UnitDeflectsHit_InfantryVariant, true},
			{Animation.UnitDeflectsHit_IroncladVariant, true},
			{Animation.UnitDeflectsHitViaInvulnerability, true},
			{Animation.UnitHitByExplosion, true},
			{Animation.UnitHitByRocket, true},
			{Animation.UnitHitByGrapeshot, true},
			{Animation.UnitHitByArrow_Infantry, true},
			{Animation.UnitHitByArrow_Ironclad, true},
			{Animation.UnitHitByTomahawk, true},
			{Animation.UnitHitByArtillery, true},
			{Animation.UnitHitByGrenade, true},
			{Animation.UnitHitByDmitryFlyby, true},
			{Animation.UnitBuffed, false},
			{Animation.UnitDebuffed, false},
			{Animation.UnitBuffedByMusic, false},
			{Animation.UnitAffectedByVinVitae, false},
			{Animation.UnitGrantsAP, false},
			{Animation.UnitGrantsCard, false},
			{Animation.UnitHitBySawdust, false},
			{Animation.UnitEquipsPrimary, false},
			{Animation.UnitUnequipsPrimary, false},
			{Animation.UnitEquipsSecondary, false},
			{Animation.UnitUnequipsSecondary, false},
			{Animation.ArtilleryMarker, false},
			{Animation.Ping, false},
			{Animation.Tumbleweed, false}
		};

		/// <summary>
		/// Call order inside: choose draw layers, resolve the square's world center, run
		/// unit-specific logic (which may rewrite anim, set time or return early), then resolve the
		/// effect and schedule it. Death events can recurse once with a different event. For
		/// example, a generic death of a unit that always bloodsplodes re-enters as a trample. A
		/// trample on a unit that neither bloodsplodes nor is infantry re-enters as a generic
		/// death. The two conditions exclude each other, so the recursion stops after one step.
		/// </summary>
		public static void Play(IW_IBattlefieldMiniQueries battlefield, IW_Population pop, Animation anim, Index2 square, Maybe<IW_Entity> possibleMarcher, IW_IBattlefieldVisualEffects battlefieldVisuals)
		{
			// By default the final effect is not mirrored. For a unit it is set from the team, and
			// some branches set it again.
			var facesLeft = false;

			// Default placement is above units. Only sortingLayer and orderInSquare are passed on
			// to Schedule.
			var battlefieldLayer = BattlefieldLayer.UIAboveUnits;
			var orderInSquare = OrderInSquare.UIAboveUnits;
			var sortingLayer = SortingLayer.EffectsBehindForegroundArt;

			switch (anim)
			{
				// The marker sound plays immediately rather than through the population scheduler,
				// and the marker is drawn on the ground decal layer.
				case Animation.ArtilleryMarker:
					sortingLayer = SortingLayer.GroundDecals;
					Sounds.ArtilleryMark.Play(default);
					break;
				case Animation.Ping:
					battlefieldLayer = BattlefieldLayer.UIBehindUnits;
					orderInSquare = OrderInSquare.UIBehindUnits;
					break;
				// Explosive ground hits are sorted among the effects behind foreground art instead
				// of the default UI layer.
				case Animation.UnitHitByArtillery:
				case Animation.UnitHitByGrenade:
					battlefieldLayer = BattlefieldLayer.EffectsBehindForegroundArt;
					sortingLayer = SortingLayer.EffectsBehindForegroundArt;
					break;
			}

			// The square's center is the default spawn point. Equip events and unit hits later
			// replace it with a hotspot or the unit's hit position.
			var rectOfSquare = IW_Creator.Instance().BattlefieldWidget.GetRegionOfGridIndex(square, InWorld: true);
			Vector3 worldPosition = rectOfSquare.center;

			// Delay in seconds shared by the sounds and the final Schedule call. It stays 0 unless
			// a branch below sets it.
			float time = 0;
			var equipSound = Sounds.Equip.Generic;

			// Without a unit, only the glider failure spawns anything here. Every event then
			// continues to the table lookup, which ends Play for events that are not listed there.
			if (possibleMarcher.HasNothing)
			{
				switch (anim)
				{
					case Animation.GliderMilitiaFailure:
						{
							// The glider starts at the off-screen pivot's x, at the height of the
							// target square, and crashes onto the square's center. Its completion
							// callback leaves a blood pool there.
							var startPoint = worldPosition;
							startPoint.x = IW_Creator.Instance().BattlefieldWidget.OffScreenPivot.position.x;
							var glider = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Effect, IroncladWar_GlobalConfig.ResourceKey.Effect_GliderDeploy);
							var gliderInstance = Utility.Spawn(IW_GameConstants._effectPoolName, glider, IW_Creator.Instance().BattlefieldWidget.transform);
							gliderInstance.GetComponent<IroncladWar_GliderDeploy>().Fly(startPoint, worldPosition, IroncladWar_GliderDeploy.LandOrCrash.Crash, () =>
							{
								var bloodPool = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Effect, IroncladWar_GlobalConfig.ResourceKey.Effect_GroundBlood);
								AddScorchMark(worldPosition, bloodPool);
							});
						}
						break;
					case Animation.AirshipPreview:
						break;
					case Animation.AirshipRetreat:
						break;
					case Animation.MortarFiredLeft:
					case Animation.MortarFiredRight:
						{

						}
						break;
				}
			}
			else
			{
				var marcherStats = possibleMarcher.Value.MarcherAspect.MarcherStats.Marcher;
				// Units on the right team get their effects mirrored by default.
				facesLeft = possibleMarcher.Value.MarcherAspect.Team == TeamChoice.RightTeam;
				var isInfantry = possibleMarcher.Value.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry;
				var type = possibleMarcher.Value.MarcherAspect.MarcherStats.Suit;

				// Every event carrying the hit flag first plays the unit's Hit variant on its base
				// hotspot, before the event-specific handling below.
				if (anim.HasFlag(Animation.UnitHitFlag))
				{
					var marcher = possibleMarcher.Value.Marcher;
					// Special case for the plantation: its invisible segments let the building play the hit
					if (possibleMarcher.Value.MarcherAspect.MarcherStats == IW_CardTypes.PlantationBuildingInvisibleSegment)
					{
						// An invisible plantation segment passes its hit animation to the
						// plantation building. If no building is found, the segment itself plays
						// it.
						var plantationHouse = battlefield.Things.FirstOrNothing(mal =>
							mal.Marcher.MarcherAspect.MarcherStats == IW_CardTypes.PlantationBuilding);
						if (plantationHouse.HasValue)
							marcher = plantationHouse.Value.Marcher.Marcher;
					}
					marcher.Play(HotspotID.Base, IW_AnimationVariants.Hit);
				}

				var guide = IW_Creator.Instance().GuideWidget;

				switch (anim)
				{
					case Animation.UnitDiesGenerically:
					case Animation.UnitDiesGenerically_HackForIroncladTrample:
						{
							// This redirect happens before any sprite or sound is played, so the
							// trample path alone handles these units.
							if (marcherStats.AlwaysBloodsplodesOnDeath)
							{
								Play(battlefield, pop, Animation.UnitDiesByTrample, square, possibleMarcher, battlefieldVisuals);
								return;
							}

							possibleMarcher.Value.Marcher.Play(HotspotID.Base, anim.ToVariant());

							// The trample hack plays the unit's animation for 0.4 s in the
							// marchers layer and leaves time at 0. A normal death sets time to the
							// stats' fade-out delay, or 13 s while the unit is on fire. Neither
							// death event is in FloatingAnimations, so time here only delays the
							// death sound.
							if (anim == Animation.UnitDiesGenerically_HackForIroncladTrample)
							{
								pop.AnimationBin.Schedule(0,
									new IW_ComposedLayer(BattlefieldLayer.Marchers, square),
									possibleMarcher.Value.AnimationAspect.WithDuration(0.4f, 0f));
							}
							else
							{
								// Variable used after the switch statement
								time = possibleMarcher.Value.Marcher.IsOnFire ? 13f : marcherStats.FadeOutDelay;
							}

							// The fort phantom boss gets a burst of explosion sounds starting
							// within a tenth of a second, instead of a single death sound after
							// time.
							if (possibleMarcher.Value.MarcherAspect.MarcherStats == IW_CardTypes.FortPhantomBoss)
								PlayFortPhantomExplode(pop, battlefieldVisuals);
							else
								pop.ScheduleSound(time, GetDeathSound(possibleMarcher.Value));

							// A unit whose sprite is mirrored by a negative x scale also gets a
							// mirrored death effect.
							var scale = possibleMarcher.Value.Marcher.transform.localScale;
							if (scale.x < 0) facesLeft = true;

							// The death effect prefab comes from the unit's stats and is spawned
							// at once, not after the fade-out delay.
							Transform pool = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Effect, marcherStats.DeathAnimation);
							Schedule(
								startTime: 0,
								layer: sortingLayer, orderInSquare: orderInSquare,
								square: square, animationPrefab: pool, worldPosition: worldPosition, facesLeft: facesLeft
							);

							var guideName = guide.CurrentGuide;
							// While this tutorial step is active, a unit death pauses the battle,
							// drops the selected card and advances the guide to its next step.
							if (guideName == IroncladWar_GuideWidget.GuideName.Guide32StopIronclad2)
							{
								IW_Creator.Instance().PlayerUIWidget.battlefield.RequestPauseOrResume(true);
								IW_Creator.Instance().PlayerUIWidget.handWidget.DeselectSelectedCard();
								guide.CreateNextGuide();
								guide.RecoverBg();
							}

							// Non-infantry deaths shake the camera and leave a scorch mark.
							// Infantry generic deaths end here.
							if (!isInfantry)
							{
								battlefieldVisuals.ShakeCameraGently();

								var scorchMark = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Effect, IroncladWar_GlobalConfig.ResourceKey.Effect_ScorchMark);
								AddScorchMark(worldPosition, scorchMark);
							}
							else if (anim == Animation.UnitDiesGenerically)
							{
								return;
							}
						}
						break;

					case Animation.UnitDiesByTrample:
						{
							// A bloodsplode lasts 0.4 s: the despawn, the ground effect and the
							// death sound all wait that long.
							if (marcherStats.AlwaysBloodsplodesOnDeath || isInfantry)
							{
								time = 0.4f;

								var prefabBloodyExplosion = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Effect, IroncladWar_GlobalConfig.ResourceKey.Effect_BloodyExplosion);
								var prefabGroundBlood = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Effect, IroncladWar_GlobalConfig.ResourceKey.Effect_GroundBlood);

								var effectPrefab = marcherStats.PlayBloodyExplosionWhenTrampled ? prefabBloodyExplosion : prefabGroundBlood;

								// The tween moves the config object's local x to 0 over time
								// seconds. Its OnComplete performs the despawn and leaves the
								// blood effect, so both happen when the scheduled sound plays.
								IW_Creator.Instance().GlobalConfig.transform.DOLocalMoveX(0, time).OnComplete(() =>
								{
									possibleMarcher.Value.Marcher.Despawn();

									AddScorchMark(worldPosition, effectPrefab);
								});

								// When PlayDeathSoundOnBloodsplode is set, the stats must also
								// carry DeathSounds, because Value is read without a check.
								// Otherwise one of the infantry squish sounds is chosen.
								var deathSound = marcherStats.PlayDeathSoundOnBloodsplode ?
									marcherStats.DeathSounds.Value.GetRandom() :
									Sounds.Death.Infantry.Squish.All.GetRandom();

								pop.ScheduleSound(time, deathSound);
							}
							else
							{
								Play(battlefield, pop, Animation.UnitDiesGenerically, square, possibleMarcher, battlefieldVisuals);
								return;
							}
						}
						break;

					case Animation.UnitDetonatesTNT:
						{
							possibleMarcher.Value.AnimationAspect.Play(HotspotID.Secondary, IW_AnimationVariants.AttackHead);
							break;
						}
					// Each hat or pet equip is rewritten to UnitEquipsSecondary. The table lookup
					// and the second switch then place the equip effect at the secondary hotspot
					// with equipSound.
					case Animation.UnitEquipsZebulonsCat:
						{
							equipSound = Sounds.Equip.Generic;
							anim = Animation.UnitEquipsSecondary;
							break;
						}
					case Animation.UnitEquipsHuntingCap:
						{
							equipSound = Sounds.Equip.Generic;
							anim = Animation.UnitEquipsSecondary;
							break;
						}
					case Animation.UnitEquipsTopHat:
						{
							equipSound = Sounds.Equip.Generic;
							anim = Animation.UnitEquipsSecondary;
							break;
						}
					case Animation.UnitEquipsDesperadoHat:
						{
							equipSound = Sounds.Equip.Generic;
							anim = Animation.UnitEquipsSecondary;
							break;
						}
					// Drill and generic hits become the suit's generic hit variant. The unit's own
					// hit sounds are preferred over the bullet sounds.
					case Animation.UnitHitGenerically:
					case Animation.UnitHitByDrill:
						{
							anim = isInfantry ? Animation.UnitHitGenerically_InfantryVariant : Animation.UnitHitGenerically_IroncladVariant;

							if (marcherStats.GenericHitSounds.HasValue)
								pop.ScheduleSound(time, marcherStats.GenericHitSounds.Value.GetRandom());
							else pop.ScheduleSound(time, isInfantry ? Sounds.Hit.BulletHitInfantry : Sounds.Hit.BulletHitIronclad.All.GetRandom());

							break;
						}
					case Animation.UnitHitByRocket:
						{
							// This reverses the team default: left-team targets get the mirrored
							// rocket effect. Later, a flipped sprite can still set facesLeft to
							// true, but nothing sets it back to false.
							facesLeft = possibleMarcher.Value.MarcherAspect.Team == TeamChoice.LeftTeam;
							break;
						}
					case Animation.UnitHitByArrow:
						{
							// Arrow hits are drawn behind units. The hit sound lands 0.4566 s
							// later, chosen from the unit's own hit sounds or a single arrow sound
							// for its suit.
							anim = isInfantry ? Animation.UnitHitByArrow_Infantry : Animation.UnitHitByArrow_Ironclad;

							battlefieldLayer = BattlefieldLayer.UIBehindUnits;
							orderInSquare = OrderInSquare.UIBehindUnits;

							facesLeft = possibleMarcher.Value.MarcherAspect.Team == TeamChoice.LeftTeam;

							pop.ScheduleSound(0.4566f, pop.Random.Choice(marcherStats.GenericHitSounds.HasValue ? marcherStats.GenericHitSounds.Value : new ISoundHandle[]
							{
								isInfantry
									? Sounds.Hit.Arrow.Infantry
									: Sounds.Hit.Arrow.Ironclad
							}));
						}
						break;
					case Animation.UnitHitByFire:
						// The fire sound plays at once through the sound handles. This event is
						// not in the effect table, so Play ends at the lookup.
						Sounds.Hit.Fire.All.PlayRandom();
						break;
					case Animation.UnitHitBySword:
						pop.ScheduleSound(time, Sounds.Hit.SwordHitsIronclad);
						break;
					case Animation.UnitHitByGrapeshot:
						facesLeft = possibleMarcher.Value.MarcherAspect.Team == TeamChoice.LeftTeam;
						break;
					case Animation.UnitAttacks:
						{
							// Ironclads play the attack on both the base and the primary hotspot,
							// infantry only on the base. A weapon with limited ammo also plays it
							// on the primary hotspot. The attack sound waits for the weapon's
							// AttackSoundDelay.
							var gonnaShoot = possibleMarcher.Value.MarcherAspect.GetWeaponCard();

							if (type == CardSuit.Ironclad)
							{
								possibleMarcher.Value.Marcher.Play(HotspotID.Base, anim.ToVariant());
								possibleMarcher.Value.Marcher.Play(HotspotID.Primary, anim.ToVariant());
							}
							else if (type == CardSuit.Infantry)
							{
								possibleMarcher.Value.Marcher.Play(HotspotID.Base, anim.ToVariant());
							}

							if (gonnaShoot.Equipment.LimitedAmmo.HasValue)
								possibleMarcher.Value.Marcher.Play(HotspotID.Primary, anim.ToVariant());

							time = gonnaShoot.Equipment.AttackSoundDelay + time;

							pop.ScheduleSound(time, pop.Random.Choice(gonnaShoot.Equipment.AttackSounds));

							// For the arrow barrage, each empty square in range gets a ground
							// arrow, spaced 0.08 s apart starting at the weapon's attack-to-hit
							// delay. Example: with a delay d and three empty squares, arrows land
							// at d, d + 0.08 and d + 0.16. Each ground sound plays 0.4566 s after
							// its arrow. Occupied squares do not advance the spacing.
							if (gonnaShoot == IW_CardTypes.ArrowBarrageLauncher)
							{
								var time_ = gonnaShoot.Equipment.DelayBetweenAttackAndHit;
								foreach (var squareAndLoc in battlefield.GetSquaresInArbitraryRangeOfMarcher(possibleMarcher.Value, gonnaShoot.Equipment.Range.Offsets))
								{
									// Spawns an arrow (instead of, for example, a generic hit sprite) when no arrow hits a marcher
									if (!squareAndLoc.Square.Item.HasValue)
									{
										var pool = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Effect, IroncladWar_GlobalConfig.ResourceKey.Effect_EmptyArrowHit);
										Schedule(
											startTime: time_,
											layer: sortingLayer, orderInSquare: orderInSquare,
											square: squareAndLoc.Location.Just(), animationPrefab: pool,
											worldPosition: IW_Creator.Instance().BattlefieldWidget.GetRegionOfGridIndex(squareAndLoc.Location, InWorld: true).center,
											facesLeft: possibleMarcher.Value.MarcherAspect.Team == TeamChoice.RightTeam);
										pop.ScheduleSound(time_ + 0.4566f, Sounds.Hit.Arrow.Ground);

										time_ += 0.08f; // arbitrarily defined delay between arrows
									}
								}

							}

							break;
						}
					// Reloads animate the primary hotspot and play a weapon reload sound. The
					// table then adds the reloading effect at the square's center.
					case Animation.UnitReloads:
						{
							possibleMarcher.Value.Marcher.Play(HotspotID.Primary, anim.ToVariant());
							var weaponCard = possibleMarcher.Value.MarcherAspect.GetWeaponCard();
							pop.ScheduleSound(time, pop.Random.Choice(weaponCard.Equipment.ReloadSounds));
							break;
						}
					case Animation.UnitMinesForGold:
						{
							possibleMarcher.Value.AnimationAspect.Play(HotspotID.Primary, IW_AnimationVariants.Attack2);
							break;
						}
					case Animation.UnitWalksOffScreen:
						{
							// While this flag is set the unit is treated as leaving. The move
							// lasts 10 s when the unit plays an exit animation on victory,
							// otherwise 1.1 s. Left-team units head for the off-screen pivot's x
							// and right-team units for the in-screen pivot's x. Completion
							// despawns the unit and clears the flag.
							possibleMarcher.Value.Marcher.WalkOffScreen = true;
							var time_ = marcherStats.PlayExitAnimationOnVictory ? 10f : 1.1f;
							var targetPoint = worldPosition;
							targetPoint.x = (possibleMarcher.Value.MarcherAspect.Team == TeamChoice.LeftTeam)
								? IW_Creator.Instance().BattlefieldWidget.OffScreenPivot.position.x
								: IW_Creator.Instance().BattlefieldWidget.InScreenPivot.position.x;
							possibleMarcher.Value.Marcher.HideHUD(false);
							var moveFlag = marcherStats.PlayExitAnimationOnVictory ?
								MoveFlags.FarOffscreen :
								MoveFlags.None;
							possibleMarcher.Value.Marcher.Move(
								duration: time_,
								moveFlags: moveFlag,
								to: targetPoint,
								onCompleteFun: () =>
								{
									possibleMarcher.Value.Marcher.Despawn();
									possibleMarcher.Value.Marcher.WalkOffScreen = false;
								}
							);


						}
						break;
					case Animation.UnitSetOnFire:
						{
							var fireTemplate = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Effect, marcherStats.BurningAnimation);
							// This tests the Unity object for existence. Without a burning
							// template nothing happens and the unit stays spawned. With one, the
							// burning effect takes the unit's place in the square's sort order and
							// the unit is despawned.
							if (fireTemplate)
							{
								var fireObj = Utility.Spawn(IW_GameConstants._effectPoolName, fireTemplate, IW_Creator.Instance().BattlefieldWidget.transform);
								fireObj.position = worldPosition;
								var fireSR = fireObj.GetComponent<SpriteRenderer>();
								IroncladWar_Marcher.SetSpriteSortingOrder(OrderInSquare.UIAboveUnits, square, fireSR);

								var fire = fireObj.GetComponent<IroncladWar_InfantryBurning>();
								fire.SetOnFire();

								possibleMarcher.Value.Marcher.Despawn();
								possibleMarcher.Value.Marcher.SetOnFired = true;
							}
						}
						break;
					case Animation.UnitHitGenericallyLarge:
						{
							// Same handling as a generic hit, but with the large variants and, for
							// infantry, the large bullet sound.
							anim = isInfantry ? Animation.UnitHitLarge_InfantryVariant : Animation.UnitHitLarge_IroncladVariant;

							if (marcherStats.GenericHitSounds.HasValue)
								pop.ScheduleSound(time, marcherStats.GenericHitSounds.Value.GetRandom());
							else
								pop.ScheduleSound(time, isInfantry ? Sounds.Hit.BulletHitInfantryLarge : Sounds.Hit.BulletHitIronclad.All.GetRandom());

							break;
						}
					case Animation.UnitHitByEpee:
						pop.ScheduleSound(time, Sounds.Hit.SwordHitsIronclad);
						break;
					case Animation.UnitDeflectsHit:
						// Zouaves, French zouaves and both eagle warrior cards play the Armored
						// variant with its sound and return before the table lookup, so no effect
						// is spawned. Other infantry play the same armored sound and then get the
						// infantry miss effect. Ironclads get an armor hit sound and the ricochet
						// effect.
						anim = isInfantry ? Animation.UnitDeflectsHit_InfantryVariant : Animation.UnitDeflectsHit_IroncladVariant;
						if (isInfantry)
						{
							if (possibleMarcher.Value.MarcherAspect.MarcherStats == IW_CardTypes.Zouaves ||
								possibleMarcher.Value.MarcherAspect.MarcherStats == IW_CardTypes.FrenchZouave ||
								possibleMarcher.Value.MarcherAspect.MarcherStats == IW_CardTypes.EagleWarriorForPlayer)
							{
								possibleMarcher.Value.Marcher.Play(HotspotID.Base, IW_AnimationVariants.Armored);
								pop.ScheduleSound(time, Sounds.Hit.EagleWarriorArmored);
								return;
							}
							else if (possibleMarcher.Value.MarcherAspect.MarcherStats == IW_CardTypes.EagleWarrior)
							{
								possibleMarcher.Value.Marcher.Play(HotspotID.Base, IW_AnimationVariants.Armored);
								pop.ScheduleSound(time, Sounds.Hit.EagleWarriorArmored);
								return;
							}
							else
								pop.ScheduleSound(time, Sounds.Hit.EagleWarriorArmored);
						}
						else
							pop.ScheduleSound(time, Sounds.Hit.BulletHitArmor.All.GetRandom());
						break;
				}
				// The unit is removed at once; its table entry maps to None.
				if (anim == Animation.UnitEscapes)
				{
					possibleMarcher.Value.Marcher.Despawn();
				}
			}

			var resourceKey = IroncladWar_GlobalConfig.ResourceKey.None;
			// Events without a table entry, including every death except the trample, end here.
			if (!FloatingAnimations.TryGetValue(anim, out resourceKey))
				return;

			Transform futurePrefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Effect, resourceKey);

			// Adds the sound that goes with the final, possibly rewritten, event. Equip events
			// also move the spawn point onto the matching hotspot.
			switch (anim)
			{
				case Animation.UnitHitByExplosion:
				case Animation.UnitHitByDmitryFlyby:
					pop.ScheduleSound(time, pop.Random.Choice(Sounds.Hit.Cannon.All));
					break;
				case Animation.UnitHitByRocket:
					pop.ScheduleSound(time, pop.Random.Choice(Sounds.Hit.Rocket.All));
					break;
				// Sound and shake come 0.15 s after time. The scorch mark appears after a 0.2 s
				// tween, using the square center captured earlier.
				case Animation.UnitHitByArtillery:
					pop.ScheduleSound(time + 0.15f, Sounds.Attack.Artillery);
					pop.ScheduleEvent(time + 0.15f, battlefieldVisuals.ShakeCameraGently);

					IW_Creator.Instance().GlobalConfig.transform.DOLocalMoveX(0, 0.2f).OnComplete(() =>
					{
						var scorchMark = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Effect, IroncladWar_GlobalConfig.ResourceKey.Effect_ScorchMark);
						AddScorchMark(worldPosition, scorchMark);
					});
					break;
				// The equip and unequip cases read possibleMarcher.Value without a check, so
				// callers must pass a unit for these events.
				case Animation.UnitEquipsPrimary:
					{
						pop.ScheduleSound(time, equipSound);
						worldPosition = possibleMarcher.Value.Marcher.GetHotspot1(HotspotID.Primary);
						break;
					}
				case Animation.UnitUnequipsPrimary:
					worldPosition = possibleMarcher.Value.Marcher.GetHotspot1(HotspotID.Primary);
					break;
				case Animation.UnitEquipsSecondary:
					{
						pop.ScheduleSound(time, equipSound);
						worldPosition = possibleMarcher.Value.Marcher.GetHotspot1(HotspotID.Secondary);
						break;
					}
				case Animation.UnitUnequipsSecondary:
					worldPosition = possibleMarcher.Value.Marcher.GetHotspot1(HotspotID.Secondary);
					break;
				case Animation.Tumbleweed:
					{
						break;
					}
				case Animation.IroncladHealedByAction:
					pop.ScheduleSound(time, Sounds.Deploy.Repair);
					break;
				case Animation.InfantryHealedByAction:
					pop.ScheduleSound(time, Sounds.InfantryHealed);
					break;
				case Animation.UnitGrantsAP:
					pop.ScheduleSound(time, Sounds.Deploy.APGained);
					break;
				case Animation.UnitDeflectsHitViaInvulnerability:
					pop.ScheduleSound(time, Sounds.Hit.DmitryShield);
					break;
				case Animation.UnitHitByGrapeshot:
					pop.ScheduleSound(time, pop.Random.Choice(Sounds.Hit.Rocket.All));
					break;
				case Animation.UnitHitByGrenade:
					pop.ScheduleSound(time, pop.Random.Choice(Sounds.Hit.Cannon.All));
					break;
			}

			bool setFacesLeft = FloatingAnimationsSettings[anim];
			// Hit-style effects follow the unit's hit position and its flipped sprite. Artillery
			// is excluded so its impact stays on the square's center.
			if (setFacesLeft && possibleMarcher.HasValue && anim != Animation.UnitHitByArtillery)
			{
				var marcher = possibleMarcher.Value.Marcher;
				worldPosition = marcher.HitPosition;
				if (marcher.transform.localScale.x < 0) facesLeft = true;
			}
			// Ironclads show no debuff effect, but any sound already scheduled above still plays.
			if (anim == Animation.UnitDebuffed && possibleMarcher.HasValue && possibleMarcher.Value.MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad)
				return;

			Schedule(
				startTime: time,
				layer: sortingLayer, orderInSquare: orderInSquare,
				square: square, animationPrefab: futurePrefab, worldPosition: worldPosition, facesLeft: facesLeft
			);
		}

		/// <summary>
		/// All work happens inside the LeanTween delayed call. The prefab check, the spawn and the
		/// setup therefore run startTime seconds later, using the position and flags captured now.
		/// The instance comes from the effect pool under the battlefield widget.
		/// </summary>
		public static void Schedule(float startTime, SortingLayer layer, OrderInSquare orderInSquare, Maybe<Index2> square, Transform animationPrefab, Vector3 worldPosition, bool facesLeft)
		{
			LeanTween.delayedCall(startTime, () =>
			{
				if (animationPrefab == null) return;

				var animationTrans = Utility.Spawn(IW_GameConstants._effectPoolName, animationPrefab, IW_Creator.Instance().BattlefieldWidget.transform);
				animationTrans.position = worldPosition;
				var animationSprite = animationTrans.GetComponent<SpriteRenderer>();
				// Without a SpriteRenderer the instance stays spawned but gets no layer, pool name
				// or mirroring.
				if (animationSprite == null) return;

				var despawner = animationTrans.GetComponent<IroncladWar_DespawnOnComplete>();
				// A self-despawning effect must be told which pool to return to.
				if (despawner != null) despawner.poolName = IW_GameConstants._effectPoolName;

				// The enum member's name is used as the Unity sorting layer name, so the two must
				// match exactly.
				animationSprite.sortingLayerName = layer.ToString();

				if (square.HasValue)
				{
					// The per-square sort order applies only to the square object layers. Play
					// passes only the ground decal or effects layer, so effects from Play never
					// set it.
					if (layer == SortingLayer.SmallSquareObject || layer == SortingLayer.BigSquareObject)
						animationSprite.sortingOrder = IW_SquareOrder.GetOrder((int)orderInSquare, square.Value);
				}

				if (facesLeft)
				{
					var scale = animationTrans.localScale;
					// Mirroring negates the instance's current x scale.
					scale.x *= -1;
					animationTrans.localScale = scale;
				}
			});

		}

		/// <summary>
		/// The equipment slot becomes the hotspot that receives the card's sprite. Only Primary and
		/// Secondary map cleanly.
		/// </summary>
		public static void PlayEquip(IW_Entity marcher, EquipmentSlot slot, IW_CardType cardType)
		{
			marcher.Marcher.Equip(slot.ToHotspot(), cardType);
		}

		public static void PlayUnEquip(IW_Entity marcher, EquipmentSlot slot)
		{
			marcher.Marcher.UnEquip(slot.ToHotspot());
		}

		/// <summary>
		/// Picks a sound in this order: the unit's own death sounds, then the infantry scout sound
		/// for infantry, then one by weight class. Every weight class currently returns the
		/// auxiliary ironclad sound.
		/// </summary>
		static ISoundHandle GetDeathSound(IW_Entity marcher)
		{
			if (marcher.MarcherAspect.MarcherStats.Marcher.DeathSounds.HasValue)
				return marcher.MarcherAspect.MarcherStats.Marcher.DeathSounds.Value.GetRandom();
			// Infantry death sound
			if (marcher.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry)
				return Sounds.Death.Infantry.Scout;

			switch (marcher.MarcherAspect.MarcherStats.Marcher.WeightClass)
			{
				case MarcherWeightClass.Heavy:
					return Sounds.Death.Ironclad.Auxiliary;
				case MarcherWeightClass.Auxiliary:
					return Sounds.Death.Ironclad.Auxiliary;
				default:
					return Sounds.Death.Ironclad.Auxiliary;
			}
		}

		/// <summary>
		/// Every points value, including 1 and 4, returns the large victory sound.
		/// </summary>
		public static ISoundHandle GetVictorySound(int pointsGained)
		{
			switch (pointsGained)
			{
				case 1:
					return Sounds.Victory.Large;
				case 4:
					return Sounds.Victory.Large;
				default:
					return Sounds.Victory.Large;
			}
		}

		/// <summary>
		/// Spawns the effect at column 0 of the lane on the airship sorting layer. It slides to the
		/// grid's top-right x over 1.2 s, then returns to the pool, and its sound starts at once.
		/// The population argument is not used.
		/// </summary>
		public static void PlayDmitryFlyby(IW_Population pop, int laneIndex)
		{
			var square = new Index2(0, laneIndex);
			var worldPosition = (Vector3)IW_Creator.Instance().BattlefieldWidget.GetRegionOfGridIndex(square, InWorld: true).center;
			var prefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.Effect, IroncladWar_GlobalConfig.ResourceKey.Effect_DmitryFlyby);
			var animationTrans = Utility.Spawn(IW_GameConstants._effectPoolName, prefab, IW_Creator.Instance().BattlefieldWidget.transform);
			animationTrans.position = worldPosition;

			var animationSprite = animationTrans.GetComponent<SpriteRenderer>();
			animationSprite.sortingLayerName = SortingLayer.Airship.ToString();

			LeanTween.moveX(animationTrans.gameObject, IW_Creator.Instance().BattlefieldWidget.gridTopRight.position.x, 1.2f).onComplete = () =>
			{
				Utility.Despawn(IW_GameConstants._effectPoolName, animationTrans);
			};
			Sounds.DmitryFlyBy.Play(default);
		}

		/// <summary>
		/// Schedules one event per hit location. The first is 0.1 s before the standard artillery
		/// hit time, and each later one is TimeBetweenArtilleryHits further on.
		/// </summary>
		public static void PlayAirshipBombardment(IW_Population pop, Index2[] locationsHit)
		{
			var time = IW_GameConstants.TimeBeforeArtilleryHits - 0.1f;
			for (int i = 0; i < locationsHit.Length; i++)
			{
				pop.ScheduleEvent(time, () =>
				{
				});
				time += IW_GameConstants.TimeBetweenArtilleryHits;
			}

		}

		/// <summary>
		/// Sixteen explosion sounds over 2.583 s. Shakes start at 0 and repeat every third of a
		/// second; the eighth, near 2.333 s, is the last within the limit.
		/// </summary>
		public static void PlayFactoryFortExplode(IW_Population pop, IW_IBattlefieldVisualEffects battlefieldVisuals)
		{
			pop.ScheduleSound(0.000f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.250f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.500f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.708f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.875f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(1.000f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(1.083f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(1.250f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(1.500f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(1.750f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(1.833f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(2.000f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(2.125f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(2.250f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(2.417f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(2.583f, Sounds.Death.Ironclad.Auxiliary);

			for (float t = 0f; t <= 2.583f; t += 0.333333f)
				pop.ScheduleEvent(t, battlefieldVisuals.ShakeCameraGently);
		}

		/// <summary>
		/// Eighteen explosion sounds packed into the first 1.66 s, with camera shakes every third
		/// of a second from 0 up to about 2 s.
		/// </summary>
		static void PlayFortPhantomExplode(IW_Population pop, IW_IBattlefieldVisualEffects battlefieldVisuals)
		{
			pop.ScheduleSound(0.08f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.17f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.25f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.38f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.5f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.58f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.67f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.75f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.83f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.92f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(0.96f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(1f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(1.08f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(1.17f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(1.25f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(1.33f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(1.46f, Sounds.Death.Ironclad.Auxiliary);
			pop.ScheduleSound(1.66f, Sounds.Death.Ironclad.Auxiliary);


			for (float t = 0f; t <= 2f; t += 0.333333f)
				pop.ScheduleEvent(t, battlefieldVisuals.ShakeCameraGently);
		}

		/// <summary>
		/// Maps sound enums to clip arrays; PlaySound picks one clip at random from the array.
		/// </summary>
		static readonly Dictionary<Sound, ISoundHandle[]> SoundFiles = new Dictionary<Sound, ISoundHandle[]>
		{
			{Sound.Maneuver_Ironclad, new[] {Sounds.Walk.Maneuver.Infantry}},
			{Sound.Maneuver_Infantry, new[] {Sounds.Walk.Maneuver.Infantry}},
			{Sound.Maneuver_WarehouseSentry, new[] {Sounds.Walk.Maneuver.WarehouseSentry}},

			{Sound.LoadAtWill, new[] {Sounds.Deploy.LoadAtWill}},
			{Sound.TacticalAdvantage, new[] {Sounds.Deploy.TacticalAdvantage}},
			{Sound.VinVitae, new[] {Sounds.Deploy.VinVitae}},
			{Sound.DefensivePosture, new[] {Sounds.Deploy.DefensivePosture}},
			{Sound.EscapePlan, new[] {Sounds.Deploy.EscapePlan}},
			{Sound.FiringLine, new[] {Sounds.Deploy.FiringLine}},
			{Sound.QuickReload, new[] {Sounds.Deploy.QuickReload}},
			{Sound.Retreat, new[] {Sounds.Deploy.Retreat}},
			{Sound.SwiftAssault, new[] {Sounds.Deploy.SwiftAssault}}
		};

		/// <summary>
		/// The boss idle sound is ignored on purpose. Any other sound missing from SoundFiles logs
		/// a warning instead of playing.
		/// </summary>
		public static void PlaySound(Sound sound)
		{
			if (sound == Sound.FortPhantomBossIdle) return;

			if (SoundFiles.TryGetValue(sound, out var clips))
			{
				clips.PlayRandom();
			}
			else
			{
				Verify.Warn("No sound file to play for Sound.{0}!", sound);
			}
		}

		public static Sound GetManeuverSound(this IW_CardType card)
		{
			// Infantry is checked first, then the warehouse sentry card; every other card uses the
			// ironclad maneuver sound.
			return card.Suit == CardSuit.Infantry ? Sound.Maneuver_Infantry : card == IW_CardTypes.WarehouseSentry ? Sound.Maneuver_WarehouseSentry : Sound.Maneuver_Ironclad;
		}

		/// <summary>
		/// Only attacks, reloads and the three death events have a variant. Any other event reaches
		/// Verify.Fail, and if that returns, the Default variant is used.
		/// </summary>
		public static AnimationVariant ToVariant(this Animation anim)
		{
			if (anim == Animation.UnitAttacks)
				return IW_AnimationVariants.Attack;

			if (anim == Animation.UnitReloads)
				return IW_AnimationVariants.Reload;

			if (anim == Animation.UnitDiesGenerically
				|| anim == Animation.UnitDiesByTrample
 				|| anim == Animation.UnitDiesGenerically_HackForIroncladTrample
				)
				return IW_AnimationVariants.Die;
			else
				Verify.Fail("Unexpected Animation!");

			return IW_AnimationVariants.Default;
		}

		/// <summary>
		/// Slots other than Primary and Secondary reach Verify.Fail and fall back to the base
		/// hotspot.
		/// </summary>
		public static HotspotID ToHotspot(this EquipmentSlot slot)
		{
			if (slot == EquipmentSlot.Primary)
				return HotspotID.Primary;
			if (slot == EquipmentSlot.Secondary)
				return HotspotID.Secondary;
			else
				Verify.Fail("Unexpected EquipmentSlot!");

			return HotspotID.Base;
		}

		/// <summary>
		/// Ground marks come from the persistent UI pool under the particles pivot. A mark fades
		/// out only if its prefab has the fade-out component; otherwise it stays spawned.
		/// </summary>
		public static void AddScorchMark(Vector3 worldPosition, Transform prefab)
		{
			var scorchMark = Utility.Spawn(IW_GameConstants._uiPersistPoolName, prefab, IW_Creator.Instance().BattlefieldWidget.ParticlesPivot);
			scorchMark.position = worldPosition;
			var cleanup = scorchMark.GetComponent<IroncladWar_DespawnAfterFadeOut>();
			if (cleanup != null)
				cleanup.Begin();
		}
	}
}
