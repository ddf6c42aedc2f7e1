/*
 * Represents a battlefield target that is a trap of a given type placed on a grid square. Pack
 * emits a Trap-typed packed target carrying both the location and the trap type, so the type
 * survives the round trip. Equality compares Location only and ignores TrapType. A trap offers no
 * selection bounds or rect.
 */
using System;
using Impeller;
using UnityEngine;

namespace IroncladWar
{
    public sealed class IW_BattlefieldTargetTrap : IW_IBattlefieldTarget, IEquatable<IW_IBattlefieldTarget>
    {
        public Index2 Location;
        public IW_TrapType TrapType;

        public IW_BattlefieldTargetTrap(Index2 location, IW_TrapType trapType)
        {
            Location = location;
            TrapType = trapType;
        }

        IW_PackedBattlefieldTarget IW_IBattlefieldTarget.Pack()
        {
            return new IW_PackedBattlefieldTarget
            {
                Type = PackedBattlefieldTargetType.Trap,
                Location = Location,
                TrapType = TrapType,
            };
        }

        Maybe<Rectangle> IW_IBattlefieldTarget.GetSelectionBounds()
        {
            // Returns Nothing, so callers get no highlight region for a trap.
            return Maybe.Nothing;
        }

        Maybe<Rect> IW_IBattlefieldTarget.GetSelectionRect(bool InWorld = true)
        {
            return Maybe.Nothing;
        }

        public override bool Equals(object obj)
        {
            IW_BattlefieldTargetTrap other = obj as IW_BattlefieldTargetTrap;
            return other != null && this.Location == other.Location;
        }

        public bool Equals(IW_IBattlefieldTarget other)
        {
            return Equals((object)other);
        }

        /// <summary>
        /// Hashes Location only, matching Equals, so two traps that compare equal
        /// hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            // Worked example: a location hash of 5 gives 17 * 23 + 5 = 396.
            int hash = 17;
            hash = hash * 23 + this.Location.GetHashCode();
            return hash;
        }
    }
}
