/*
 * Represents one unit on the battlefield. It holds a numeric ID unique within the run, an optional
 * ID supplied for remote entities, and a marcher aspect that carries the unit's stats, team,
 * health, fuel and equipment. CreateMarcher is the full setup path: it picks the local or remote
 * constructor, adds the entity to the population, then attaches the aspect, owner and sprite
 * choice. Most queries here read through MarcherAspect, so they need it to be set; an entity made
 * only by Create or CreateRemote lacks it. GetScenes is an iterator, so its body runs only when
 * its result is enumerated, and each run also pushes current health to the linked Marcher view.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Impeller;
using UnityEngine;

namespace IroncladWar
{
    [DebuggerDisplay ("{DebuggerDisplay,nq}")]
    public class IW_Entity
    {
        /// <summary>
        /// Counter shared by all entities. Static initializers run in textual order, so Nil below
        /// takes ID 0 and the first entity created afterwards gets 1.
        /// </summary>
        static long nextID = 0;
        public long ID { get; private set; }
        /// <summary>
        /// Nothing for entities made by Create, and Just the given value for entities made by
        /// CreateRemote.
        /// </summary>
        public Maybe<long> RemoteID { get; private set; }
        public IW_MarcherAspect MarcherAspect { get; set; }
        public static readonly IW_Entity Nil = Create ();
        public IW_AnimationAspect AnimationAspect { get; set; }
        public IroncladWar_Marcher Marcher { get; set; }
        /// <summary>
        /// Set from the card's cost when the marcher is created, falling back to 0 when the cost
        /// has no value.
        /// </summary>
        public int ShootoutValue;
        public bool UseSwappedStorySprite { get; private set; }
        public int OwnerPlayerID { get; set; }

        private string DebuggerDisplay {
            get {
                return string.Format ("Entity #{0}", ID);
            }
        }

        static bool NotEqualToFuelCounter (StatusEffect se)
        {
            return se != StatusEffect.FuelCounter;
        }

        public static IW_Entity Create ()
        {
            return new IW_Entity (Maybe.Nothing);
        }

        public static IW_Entity CreateRemote (long remoteID)
        {
            return new IW_Entity (Maybe.Just (remoteID));
        }

        public static IW_Entity CreateMarcher (IW_Population population, Maybe<long> remoteID, int playerID, TeamChoice team, IW_CardType cardType, bool swappedStorySprite)
        {
            IW_Entity entity;
            if (!remoteID.HasValue)
                entity = IW_Entity.Create ();
            else  
                entity = IW_Entity.CreateRemote (remoteID.Value);
            // The entity joins the population before its MarcherAspect is assigned, so the aspect
            // is still null at the moment of Add.
            population.Add (entity);

            entity.MarcherAspect = new IW_MarcherAspect (entity, cardType, team);
            entity.OwnerPlayerID = playerID;
            entity.UseSwappedStorySprite = swappedStorySprite;

            // Infantry cards equip their own card type at creation; cards of other suits skip this
            // call.
            if (cardType.Suit == CardSuit.Infantry)
                entity.MarcherAspect.Equip (cardType);

            entity.ShootoutValue = cardType.Cost.Or (0); 

            return entity;
        }

        /// <summary>
        /// Private, so entities come only from the factory methods. Each instance takes the current
        /// counter value and then advances it by one.
        /// </summary>
        IW_Entity (Maybe<long> remoteID)
        {
            ID = nextID;
            nextID += 1;

            RemoteID = remoteID;
        }

        public override int GetHashCode ()
        {
            return ID.GetHashCode ();
        }

        /// <summary>
        /// Compares teams only, so an entity is never its own enemy. Both entities need a
        /// MarcherAspect for this to work.
        /// </summary>
        public bool IsEnemyOf (IW_Entity otherEntity)
        {
            return MarcherAspect.Team != otherEntity.MarcherAspect.Team;
        }

        public bool CanTrampleOtherUnit (IW_Entity otherUnit)
        {
            // A trample-everything unit tramples anything, whatever its team. Otherwise the only
            // allowed case is an Ironclad over an enemy Infantry unit that is not Untrampleable,
            // so Ironclad against Ironclad is false.
            return MarcherAspect.MarcherStats.Marcher.CanTrampleAbsolutelyEverything || (IsEnemyOf (otherUnit) && (
                (MarcherAspect.MarcherStats.Suit == CardSuit.Ironclad && otherUnit.MarcherAspect.MarcherStats.Suit == CardSuit.Infantry && !otherUnit.MarcherAspect.MarcherStats.Marcher.Untrampleable)
            ));
        }

        public IW_VaryingEntityInformation DescribeUnit ()
        {
            var info = MarcherAspect.DescribeUnit ();
            info.Health = MarcherAspect.CurrentHealth;
            return info;
        }

        /// <summary>
        /// Health is assigned after the aspect applies the description, so info.Health is the value
        /// that remains. The HUD refresh comes last so it shows the final state.
        /// </summary>
        public void ApplyUnitDescription (IW_VaryingEntityInformation info)
        {
            MarcherAspect.ApplyUnitDescription (info, this);
            MarcherAspect.CurrentHealth = info.Health;
            MarcherAspect.UpdateHUD ();
        }

        public void NotifyPlayedOrPendingCard (string strMsg, NotificationAnimationType type)
        {
            // EquipSame messages become a one-off hint; every other type is queued on the card
            // notification list, whose pending entries ClearNotificationsOfPendingCards removes.
            if (type == NotificationAnimationType.EquipSame)
                Marcher.SpawnNotEquipSameHint (strMsg);
            else 
                Marcher.cardNotification.Add (strMsg, type);
        }

        public void ClearNotificationsOfPendingCards ()
        {
            Marcher.cardNotification.RemovePending ();
        }

        /// <summary>
        /// A negative value marks "not yet started"; the first enumeration of GetScenes replaces it
        /// with the population's elapsed game time.
        /// </summary>
        float animStartTime = -1;

        public IEnumerable<IW_LayerItem> GetScenes (IW_Population pop, RelativeOwnership ownership, bool isHovered, bool hideStopGo, bool hideVictoryCoins, bool gameHasStarted)
        {
            if (animStartTime < 0)
                animStartTime = pop.ElapsedGameTime;

            bool startsOnLeft = MarcherAspect.Team == TeamChoice.LeftTeam;
            // Only coal-powered marchers with zero fuel suppress idle steam; all others keep it.
            bool disableIdleSteam = MarcherAspect.MarcherStats.Marcher.CoalPowered ? MarcherAspect.Fuel == 0 : false;
            Marcher.TellCurrentHealth (MarcherAspect.CurrentHealth, disableIdleSteam);

            if (MarcherAspect.MarcherStats.Marcher.DrawUnitUI) {
                bool stopGoDisplayed = true;

                if (!MarcherAspect.ControlLocked && !MarcherAspect.MarcherStats.Marcher.Immobile && !(MarcherAspect.MarcherStats.Marcher.Speed > 0 && MarcherAspect.EffectiveSpeed == 0)) {
                    if (MarcherAspect.Control != StopOrGo.Go && !(MarcherAspect.MarcherStats.Marcher.Speed == 0 && MarcherAspect.EffectiveSpeed == 0)) {
                        if (MarcherAspect.MarcherStats.Marcher.MovesBackward) {
                            if (ownership != RelativeOwnership.Owned) {

                            }
                        } else {
                            if (ownership != RelativeOwnership.Owned) {

                            }
                        }
                    }
                }

                if ((ownership == RelativeOwnership.Enemy && MarcherAspect.MarcherStats.Marcher.Immobile) || hideStopGo)
                    stopGoDisplayed = false;

                if (stopGoDisplayed) {

                }
            }

            if (MarcherAspect.EffectiveVictory > 0 && !hideVictoryCoins && MarcherAspect.MarcherStats.Marcher.DrawUnitUI) {
                for (int i = 0; i < MarcherAspect.EffectiveVictory; i++ ) {

                }
            }

            // Each enumeration yields exactly one item, on the layer above units.
            yield return new IW_LayerItem (BattlefieldLayer.UIAboveUnits);

        yield break;
    }

        class NotificationAnimationState
        {
            public IW_CardType Card;
            public NotificationAnimationType Type;
            public float TimeElapsed;
            public bool Dismissed;

            public NotificationAnimationState (IW_CardType card, NotificationAnimationType type)
            {
                Card = card;
                Type = type;
                TimeElapsed = 0;
                Dismissed = false;
            }
        }

        /// <summary>
        /// An empty slot yields 0. An equipped slot returns its AmmoRemaining as stored, which may
        /// have no value.
        /// </summary>
        public Maybe<int> GetAmmo (EquipmentSlot slot)
        {
            if (MarcherAspect.Equipment.ContainsKey (slot))
                return MarcherAspect.Equipment [slot].AmmoRemaining;
            return 0;
        }

        /// <summary>
        /// Decrements by one and clamps at zero, so 1 becomes 0 and 0 stays 0. Empty slots and ammo
        /// with no value are left untouched.
        /// </summary>
        public void ReduceAmmo (EquipmentSlot slot)
        {
            if (MarcherAspect.Equipment.ContainsKey (slot) && MarcherAspect.Equipment [slot].AmmoRemaining.HasValue)
                MarcherAspect.Equipment [slot].AmmoRemaining = Math.Max (0, MarcherAspect.Equipment [slot].AmmoRemaining.Value - 1);
        }

        /// <summary>
        /// The checks run in order, so a trample-everything unit gets 4 even if it is Infantry.
        /// Otherwise Infantry gets 1, units that can push bots get 2, and everything else gets 3.
        /// </summary>
        public int GetMovementPriority ()
        {
            if (MarcherAspect.MarcherStats.Marcher.CanTrampleAbsolutelyEverything)
                return 4;
            if (MarcherAspect.MarcherStats.Suit == CardSuit.Infantry)
                return 1;
            if (MarcherAspect.CanPushBots)
                return 2;
            return 3;
        }

        public Maybe<IW_CardType> GetCardTypeOfEquippedPart (EquipmentSlot slot)
        {
            var state = MarcherAspect.Equipment.Get (slot);
            // Nothing when the slot holds no equipment.
            if (!state.HasValue)
                return Maybe.Nothing;
            return Maybe.Just (state.Value.Card);
        }

        public bool IsInfantryOrEquippableIronclad ()
        {
            return MarcherAspect.MarcherStats.Suit == CardSuit.Infantry || MarcherAspect.MarcherStats.Marcher.AllowsEquipment;
        }
    }
}
