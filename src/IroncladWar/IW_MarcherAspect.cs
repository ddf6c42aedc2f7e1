/*
 * Tracks one field unit's changing combat state (health, fuel, control setting, equipment by slot
 * and timed auras) and derives its effective stats from that state on every read. Nothing is
 * cached: each derived property sums the base card values, the equipped cards' modifiers and the
 * matching auras' magnitudes at the time it is read. Equip, Unequip, ActivateAura and
 * UpdateAndRemoveAuras change the state. DescribeUnit and ApplyUnitDescription move the control,
 * fuel, equipment and aura state in and out as one IW_VaryingEntityInformation, playing equip and
 * unequip animations for the differences.
 */
using Impeller;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IroncladWar
{
    /// <summary>
    /// Handles all of the logic for maintaining the HP and Equipment states of a marcher
    /// while it is on the field.
    /// </summary>
    public sealed class IW_MarcherAspect
    {
        public IW_CardType MarcherStats;
        public TeamChoice Team;
        public StopOrGo Control;
        public bool ControlLocked { get; private set; }
        public bool MarkedForDeath { get; set; }
        /// <summary>
        /// When set, TakeDamage passes the whole amount to this entity's aspect instead, and this
        /// unit's health stays unchanged.
        /// </summary>
        public Maybe<IW_Entity> MarcherToRedirectDamageTo = Maybe.Nothing;
        /// <summary>
        /// Starts at 5 for coal-powered marchers and at the int default of 0 for all others; at 0 a
        /// coal-powered marcher cannot attack or move.
        /// </summary>
        public int Fuel;
        public int CurrentHealth;
        /// <summary>
        /// Read-only view over the private equipment dictionary; it must be rebuilt whenever that
        /// dictionary is replaced, or it would keep showing the old one.
        /// </summary>
        public ReadOnlyDictionary<EquipmentSlot, IW_EquipmentState> Equipment { get; private set; }
        
        private readonly IW_Entity owningEntity;
        /// <summary>
        /// Each aura instance carries its own TurnsRemaining, so two instances of a stacking aura
        /// type count separately in every sum below.
        /// </summary>
        private HashSet<IW_AuraInstance> activeAuras;
        private Dictionary<EquipmentSlot, IW_EquipmentState> equipment;

        public IW_MarcherAspect(IW_Entity owningEntity, IW_CardType marcherStats, TeamChoice team)
        {
            this.owningEntity = owningEntity;
            MarcherStats = marcherStats;
            Team = team;
            Control = StopOrGo.Go;
            MarkedForDeath = false;
            ControlLocked = false;
            activeAuras = new HashSet<IW_AuraInstance>();
            equipment = new Dictionary<EquipmentSlot, IW_EquipmentState>();
            Equipment = new ReadOnlyDictionary<EquipmentSlot, IW_EquipmentState>(equipment);
            if (MarcherStats.Marcher.CoalPowered)
            {
                Fuel = 5;
            }
            CurrentHealth = EffectiveMaxHealth;
        }

        public bool CanCaptureFlags
        {
            get
            {
                if (MarcherStats.Suit == CardSuit.Infantry)
                {
                    return true;
                }
                // Infantry can always capture; any other suit needs at least one equipped card
                // with EnablesFlagCapturing.
                return Equipment.Values.Where(state => state.Card.Equipment.EnablesFlagCapturing).Count() > 0;
            }
        }

        public bool HasKillMarcherAura
        {
            get
            {
                return activeAuras.Where(aura => aura.Type.Type == AuraEffect.KillMarcher).Count() > 0;
            }
        }

        public bool HasSpeedModificationAura
        {
            get
            {
                return activeAuras.Where(aura => aura.Type.Type == AuraEffect.ModifySpeed).Count() > 0;
            }
        }

        public bool HasDamageModificationAura
        {
            get
            {
                return activeAuras.Where(aura => aura.Type.Type == AuraEffect.ModifyDamage).Count() > 0;
            }
        }

        public bool HasDmitryShieldAura
        {
            get
            {
                // Unlike the other aura checks, this compares against one specific aura type
                // rather than against an effect category.
                return activeAuras.Where(aura => aura.Type == IW_AuraTypes.DmitryShield).Count() > 0;
            }
        }

        public bool Armored
        {
            get
            {
                // Armored holds if any one of the card, an Armored-effect aura or an armor-adding
                // equipped card grants it.
                return MarcherStats.Marcher.Armored ||
                    activeAuras.Where(aura => aura.Type.Type == AuraEffect.Armored).Count() > 0 ||
                    equipment.Where(kvp => kvp.Value.Card.Equipment.AddsArmor).Count() > 0;
            }
        }

        public bool Invulnerable
        {
            get
            {
                return MarcherStats.Marcher.Invulnerable ||
                    activeAuras.Where(aura => aura.Type.Type == AuraEffect.Invulnerable).Count() > 0 ||
                    equipment.Where(kvp => kvp.Value.Card.Equipment.AddsInvulnerability).Count() > 0;
            }
        }

        public bool CanPushBots
        {
            get
            {
                return MarcherStats.Marcher.IsEarthmover;
            }
        }

        public bool CanMineGoldVeins
        {
            get
            {
                return equipment.Any(kvp => kvp.Value.Card.Equipment.CanMineGoldVeins);
            }
        }

        public int NumberOfAttacks
        {
            get
            {
                // An empty coal-powered marcher and any PreventAttack aura both yield zero
                // attacks, whatever the bonuses would add.
                if (MarcherStats.Marcher.CoalPowered && Fuel == 0)
                {
                    return 0;
                }

                if (activeAuras.Any(aura => aura.Type.Type == AuraEffect.PreventAttack))
                {
                    return 0;
                }

                var extraAttacksFromMarcher = MarcherStats.Marcher.ExtraAttacks;
                var extraAttacksFromEquipment = equipment.Values.Select(x => x.Card.Equipment.ExtraAttacks).Sum();
                var extraAttacksFromAuras = activeAuras
                    .Where(aura => aura.Type.Type == AuraEffect.ExtraAttacks)
                    .Select(aura => aura.Type.Magnitude)
                    .Sum();
                // One base attack plus every bonus: for example card extra 1, no equipment bonus
                // and two ExtraAttacks auras of magnitude 1 each gives 1 + 1 + 0 + 2 = 4.
                return 1 + extraAttacksFromMarcher + extraAttacksFromEquipment + extraAttacksFromAuras;
            }
        }

        public bool Immobile
        {
            get
            {
                // Stop only immobilises the unit while ControlLocked is set; an unlocked Stop
                // leaves it mobile.
                return (MarcherStats.Marcher.CoalPowered && Fuel == 0) || MarcherStats.Marcher.Immobile || (ControlLocked && Control == StopOrGo.Stop);
            }
        }

        public int EffectiveSpeed
        {
            get
            {
                if (Immobile)
                {
                    return 0;
                }
                // Example: base speed 3 with a -2 aura and a -2 equipment modifier totals -1,
                // which the floor on the next line turns into 0.
                var totalSpeed = MarcherStats.Marcher.Speed +
                    activeAuras.Where(aura => aura.Type.Type == AuraEffect.ModifySpeed).Select(aura => aura.Type.Magnitude).Sum() +
                    equipment.Select(kvp => kvp.Value.Card.Equipment.SpeedModifier).Sum();
                return Math.Max(0, totalSpeed);
            }
        }

        public int EffectiveVictory
        {
            get
            {
                var victoryModifiers = equipment.Select(kvp => kvp.Value.Card.Equipment.VictoryModifier).Sum();
                var totalVictory = MarcherStats.Marcher.Victory + victoryModifiers;
                return Math.Max(0, totalVictory);
            }
        }

        public int EffectiveMaxHealth
        {
            get
            {
                var equipmentHealthModifiers = equipment.Select(kvp => kvp.Value.Card.Equipment.MaxHealthModifier).Sum();
                var totalMaxHealth = MarcherStats.Marcher.Health + equipmentHealthModifiers;
                return Math.Max(0, totalMaxHealth);
            }
        }

        public int EffectiveDamage
        {
            get
            {
                // With nothing in the Primary slot the unit deals no damage, and no modifiers
                // apply.
                if (!Equipment.ContainsKey(EquipmentSlot.Primary))
                {
                    return 0;
                }
                var baseDamage = Equipment[EquipmentSlot.Primary].Card.Equipment.Damage;
                // Modifiers push the value away from zero in its own direction: base -3 with
                // modifier 2 gives -5. Base 3 with modifier -5 gives -2, floored to 0, so the sign
                // can never flip. A base of 0 stays 0.
                if (baseDamage < 0)
                {
                    baseDamage -= DamageModifier;
                    return Math.Min(0, baseDamage);
                }
                else if (baseDamage > 0)
                {
                    baseDamage += DamageModifier;
                    return Math.Max(0, baseDamage);
                }
                return baseDamage;
            }
        }

        /// <summary>
        /// Shared by EffectiveDamage and readable on its own; the total can be negative.
        /// </summary>
        public int DamageModifier
        {
            get
            {
                var auraDamageModifiers = activeAuras
                    .Where(aura => aura.Type.Type == AuraEffect.ModifyDamage)
                    .Select(aura => aura.Type.Magnitude)
                    .Sum();
                var equipmentDamageModifiers = equipment.Select(kvp => kvp.Value.Card.Equipment.DamageModifier).Sum();
                return auraDamageModifiers + equipmentDamageModifiers;
            }
        }

        public int RedundantSystems
        {
            get
            {
                return equipment.Select(kvp => kvp.Value.Card.Equipment.RedundantSystems).Sum();
            }
        }

        public int DamageToSelfPerTurn
        {
            get
            {
                return equipment.Select(kvp => kvp.Value.Card.Equipment.DamageToSelfPerTurn).Sum();
            }
        }

        public StatusEffect[] StatusEffects
        {
            get
            {
                var toReturn = new List<StatusEffect>();

                if (Armored)
                {
                    toReturn.Add(StatusEffect.Armored);
                }

                if (Invulnerable)
                {
                    toReturn.Add(StatusEffect.Invulnerable);
                }

                if (HasKillMarcherAura)
                {
                    toReturn.Add(StatusEffect.FlaggedToDie);
                }

                if (Equipment.ContainsKey(EquipmentSlot.Primary))
                {
                    // Reload counters of 3 or more all show as Reload3, and 0 adds no reload
                    // status.
                    if (Equipment[EquipmentSlot.Primary].ReloadTurnsRemainingDisplayed >= 3)
                    {
                        toReturn.Add(StatusEffect.Reload3);
                    }
                    else if (Equipment[EquipmentSlot.Primary].ReloadTurnsRemainingDisplayed == 2)
                    {
                        toReturn.Add(StatusEffect.Reload2);
                    }
                    else if (Equipment[EquipmentSlot.Primary].ReloadTurnsRemainingDisplayed == 1)
                    {
                        toReturn.Add(StatusEffect.Reload1);
                    }
                }

                // One entry per matching aura, so duplicates are intended: two ExtraAttacks auras
                // add two ExtraAttack statuses.
                for (var i = 0; i < activeAuras.Where(aura => aura.Type.Type == AuraEffect.ExtraAttacks).Count(); i++)
                {
                    toReturn.Add(StatusEffect.ExtraAttack);
                }

                for (var i = 0; i < activeAuras.Where(aura => aura.Type.Type == AuraEffect.PreventAttack).Count(); i++)
                {
                    toReturn.Add(StatusEffect.PreventAttack);
                }

                for (var i = 0; i < activeAuras.Where(aura => aura.Type.Type == AuraEffect.ModifySpeed && aura.Type.Magnitude > 0).Count(); i++)
                {
                    toReturn.Add(StatusEffect.IncreasedSpeed);
                }
                // Equipment speed modifiers add IncreasedSpeed or DecreasedSpeed entries alongside
                // those from auras, one per equipped card.
                for (var i = 0; i < equipment.Values.Where(equipment => equipment.Card.Equipment.SpeedModifier > 0).Count(); i++)
                {
                    toReturn.Add(StatusEffect.IncreasedSpeed);
                }
                for (var i = 0; i < activeAuras.Where(aura => aura.Type.Type == AuraEffect.ModifySpeed && aura.Type.Magnitude < 0).Count(); i++)
                {
                    toReturn.Add(StatusEffect.DecreasedSpeed);
                }
                for (var i = 0; i < equipment.Values.Where(equipment => equipment.Card.Equipment.SpeedModifier < 0).Count(); i++)
                {
                    toReturn.Add(StatusEffect.DecreasedSpeed);
                }

                for (var i = 0; i < activeAuras.Where(aura => aura.Type.Type == AuraEffect.ModifyDamage && aura.Type.Magnitude > 0).Count(); i++)
                {
                    toReturn.Add(StatusEffect.IncreasedDamage);
                }
                for (var i = 0; i < equipment.Values.Where(equipment => equipment.Card.Equipment.DamageModifier > 0).Count(); i++)
                {
                    toReturn.Add(StatusEffect.IncreasedDamage);
                }

                if (MarcherStats.Marcher.CoalPowered)
                {
                    toReturn.Add(StatusEffect.FuelCounter);
                    // An empty coal-powered marcher shows the same PreventAttack and
                    // DecreasedSpeed statuses that NumberOfAttacks and Immobile apply to it.
                    if (Fuel == 0)
                    {   
                        toReturn.Add(StatusEffect.PreventAttack);
                        toReturn.Add(StatusEffect.DecreasedSpeed);
                    }
                }

                // The list is sorted by the enum's own ordering, so the result does not depend on
                // the order the checks above ran in.
                toReturn.Sort((se1, se2) => se1.CompareTo(se2));

                return toReturn.ToArray();
            }
        }

        /// <summary>
        /// Holds only control, lock, fuel, equipment and auras; CurrentHealth and MarkedForDeath
        /// are not part of the description.
        /// </summary>
        public IW_VaryingEntityInformation DescribeUnit()
        {
            return new IW_VaryingEntityInformation
            {
                Control = Control,
                Equipment = equipment,
                ActiveAuras = activeAuras,
                ControlLocked = ControlLocked,
                Fuel = Fuel
            };
        }

        public void ApplyUnitDescription(IW_VaryingEntityInformation info, IW_Entity owner)
        {
            // Animations are worked out by comparing old and new state, so they must run before
            // the fields are overwritten below. A slot missing from the incoming equipment plays
            // an unequip.
            foreach (var keyValuePair in equipment)
            {
                IW_EquipmentState keyVal;
                if (!info.Equipment.TryGetValue(keyValuePair.Key, out keyVal))
                {
                    IW_Animations.PlayUnEquip(owner, keyValuePair.Key);
                }
            }
            foreach (var keyValuePair in info.Equipment)
            {
                IW_EquipmentState keyVal;
                // A slot that is new, or that holds a different card than before, plays an equip;
                // an unchanged card plays nothing.
                if (!equipment.TryGetValue(keyValuePair.Key, out keyVal) || keyValuePair.Value.Card != keyVal.Card)
                {
                    IW_Animations.PlayEquip(owner, keyValuePair.Key, keyValuePair.Value.Card);
                }
            }
            // The toggle callback fires only on a real change of Stop/Go, and before Control takes
            // the new value.
            if (Control != info.Control)
            {
                owner.Marcher.StopGoToggled(info.Control);
            }
            Control = info.Control;
            Fuel = info.Fuel;
            // The aspect takes the incoming dictionary and aura set as its own and rebuilds the
            // read-only view over the new dictionary.
            equipment = info.Equipment;
            Equipment = new ReadOnlyDictionary<EquipmentSlot, IW_EquipmentState>(equipment);
            activeAuras = info.ActiveAuras;
            ControlLocked = info.ControlLocked;
        }

        public void TakeDamage(int amount)
        {
            if (MarcherToRedirectDamageTo.HasValue)
            {
                MarcherToRedirectDamageTo.Value.MarcherAspect.TakeDamage(amount);
                return;
            }

            // Health is clamped into the range 0 to EffectiveMaxHealth, so a negative amount heals
            // but never past the maximum. Example: 5 health, max 6, amount -4 gives 9, clamped to
            // 6.
            CurrentHealth -= amount;
            CurrentHealth = Utility.Clamp(0, EffectiveMaxHealth, CurrentHealth);
        }

        /// <summary>
        /// Pushes current and maximum health and the Stop/Go state to the owning entity's marcher
        /// display. If the entity has no marcher it logs an error and does nothing.
        /// </summary>
        public void UpdateHUD()
        {
            var marcher = owningEntity.Marcher;
            if (marcher == null)
            {
                UnityEngine.Debug.LogError("Marcher µÄ§");
                return;
            }
            marcher.LoadHeath(EffectiveMaxHealth, CurrentHealth, marcher.FacesLeft);
            marcher.UpdateStopGo();
        }

        /// <summary>
        /// Returns true only when the slot already held this same card. The slot is replaced in
        /// every case, with ammo and reload counters reset to the card's values.
        /// </summary>
        public bool Equip(IW_CardType equipmentType)
        {
            var toReturn = false;
            if (equipment.ContainsKey(equipmentType.Equipment.Slot) && equipment[equipmentType.Equipment.Slot].Card == equipmentType)
            {
                toReturn = true;
            }

            equipment[equipmentType.Equipment.Slot] = new IW_EquipmentState
            {
                Card = equipmentType,
                AmmoRemaining = equipmentType.Equipment.LimitedAmmo,
                ReloadTurnsRemainingActual = equipmentType.Equipment.ReloadDuration,
                ReloadTurnsRemainingDisplayed = equipmentType.Equipment.ReloadDuration
            };
            // The card's cost, or 0 if it has none, is added on every call, including re-equipping
            // the same card. Unequip leaves ShootoutValue unchanged.
            owningEntity.ShootoutValue += equipmentType.Cost.Or(0);

            return toReturn;
        }

        /// <summary>
        /// Removing an empty slot has no effect; CurrentHealth is not reduced if the removed card
        /// raised the maximum.
        /// </summary>
        public void Unequip(EquipmentSlot slot)
        {
            equipment.Remove(slot);
        }

        public IW_CardType GetWeaponCard()
        {
            IW_EquipmentState weaponState;
            if (equipment.TryGetValue(EquipmentSlot.Primary, out weaponState))
            {
                return weaponState.Card;
            }
            // Without a primary weapon the marcher's own card stands in as the weapon.
            return MarcherStats;
        }

        public void ActivateAura(IW_AuraType auraType)
        {
            // Marchers whose card has PreventAuras ignore every aura activation.
            if (MarcherStats.Marcher.PreventAuras)
            {
                return;
            }
            // A non-stacking aura that is already active is not added again. Each matching
            // instance instead gets the longer of its remaining turns and the full duration. For
            // example 1 remaining with duration 3 becomes 3, while 4 remaining stays 4.
            if (activeAuras.Where(x => x.Type == auraType).Any() && !auraType.Stacks)
            {
                foreach (var aura in activeAuras)
                {
                    if (aura.Type == auraType)
                    {
                        aura.TurnsRemaining = Math.Max(aura.TurnsRemaining, auraType.Duration);
                    }
                }
            }
            else
            {
                // Stacking auras, or a first activation, add a new instance that runs on its own
                // countdown.
                activeAuras.Add(new IW_AuraInstance(auraType));
            }
        }

        public void DeactivateAura(IW_AuraType auraType)
        {
            // Removes every instance of that aura type, stacked ones included, whatever turns they
            // have left.
            activeAuras.RemoveWhere(aura => aura.Type == auraType);
        }

        /// <summary>
        /// Called once per turn: each aura loses one turn, and those reaching 0 or below are
        /// dropped. It returns false only when there were no auras to update, and true otherwise,
        /// even if none expired.
        /// </summary>
        public bool UpdateAndRemoveAuras(IW_IBattlefieldCardCommands battlefield)
        {
            if (activeAuras.Count == 0)
            {
                return false;
            }

            foreach (var aura in activeAuras)
            {
                aura.TurnsRemaining--;
            }
            activeAuras.RemoveWhere(aura => aura.TurnsRemaining <= 0);

            return true;
        }

        /// <summary>
        /// Forces Stop and locks it, which makes Immobile true and EffectiveSpeed 0. In the code
        /// shown, only ApplyUnitDescription sets ControlLocked again.
        /// </summary>
        public void LockControls()
        {
            Control = StopOrGo.Stop;
            ControlLocked = true;
        }
    }
}
