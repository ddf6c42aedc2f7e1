/*
 * Represents a battlefield target that is a single grid square, identified by its Index2 location
 * and nothing else. Pack turns it into a Square-typed packed target carrying that location. The
 * selection bounds and rect come from the battlefield widget's region for the same grid index.
 * Equality and hashing use the location alone, so two instances on the same square are
 * interchangeable as keys.
 */
using System;
using Impeller;
using ProtoBuf;
using UnityEngine;

namespace IroncladWar
{
    public sealed class IW_BattlefieldTargetSquare : IW_IBattlefieldTarget, IEquatable<IW_IBattlefieldTarget>
    {
        public Index2 Location;

        public IW_BattlefieldTargetSquare(Index2 location)
        {
            Location = location;
        }

        IW_PackedBattlefieldTarget IW_IBattlefieldTarget.Pack()
        {
            return new IW_PackedBattlefieldTarget
            {
                Type = PackedBattlefieldTargetType.Square,
                Location = Location,
            };
        }

        Maybe<Rectangle> IW_IBattlefieldTarget.GetSelectionBounds()
        {
            return Maybe.Just(BattlefieldWidget.GetRegionOfGridIndex1(Location));
        }

        Maybe<Rect> IW_IBattlefieldTarget.GetSelectionRect(bool InWorld = true)
        {
            return Maybe.Just(IW_Creator.Instance().BattlefieldWidget.GetRegionOfGridIndex(Location, InWorld));
        }

        public override bool Equals(object obj)
        {
            IW_BattlefieldTargetSquare other = obj as IW_BattlefieldTargetSquare;
            return other != null && this.Location == other.Location;
        }

        public bool Equals(IW_IBattlefieldTarget other)
        {
            // Routes through the object overload, where the `as` cast yields null for any
            // non-square target, so a trap on the same square never equals this.
            return Equals((object)other);
        }

        public override int GetHashCode()
        {
            return Location.GetHashCode();
        }
    }
}
