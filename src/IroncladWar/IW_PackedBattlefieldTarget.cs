/*
 * Defines a protobuf-serializable, flat description of a battlefield target, which Unpack turns
 * back into a concrete target object. The Type field decides which other fields are read: RemoteID
 * for an entity, Location for a trap, square, row or column, and TrapType only for a trap.
 */
using System;

using Impeller;
using ProtoBuf;

namespace IroncladWar
{
    [ProtoContract]
    public sealed class IW_PackedBattlefieldTarget
    {
        [ProtoMember(1)]
        public PackedBattlefieldTargetType Type;
        [ProtoMember(2)]
        public long RemoteID;
        [ProtoMember(3)]
        public Index2 Location;
        [ProtoMember(4)]
        public IW_TrapType TrapType;

        /// <summary>
        /// Only the entity case consults the population. Every other case builds its target from
        /// the packed fields alone.
        /// </summary>
        public static Maybe<IW_IBattlefieldTarget> Unpack(IW_Population population, IW_PackedBattlefieldTarget packedTarget)
        {
            switch (packedTarget.Type) {
                case PackedBattlefieldTargetType.Entity: {
                    Maybe<IW_Entity> res = population.GetEntityByID(packedTarget.RemoteID);
                    // Verify.Expect reports a missing entity, and the following check still
                    // returns Nothing rather than building a target around an absent entity.
                    Verify.Expect(res.HasValue, "cannot find entity by remote ID");
                    if(!res.HasValue)
                        return Maybe.Nothing;
                    return new IW_BattlefieldTargetEntity(res.Value);
                }
                case PackedBattlefieldTargetType.Trap:
                    return new IW_BattlefieldTargetTrap(packedTarget.Location, packedTarget.TrapType);
                case PackedBattlefieldTargetType.Square:
                    return new IW_BattlefieldTargetSquare(packedTarget.Location);
                case PackedBattlefieldTargetType.Row:
                    return new IW_BattlefieldTargetRow(packedTarget.Location.J);
                case PackedBattlefieldTargetType.Column:
                    return new IW_BattlefieldTargetColumn(packedTarget.Location.I);
                case PackedBattlefieldTargetType.Everything:
                    return new IW_BattlefieldTargetEverything();
            }
            // Any Type value not handled by the switch unpacks to Nothing.
            return Maybe.Nothing;
        }
    }
}
