/*
 * Serializable per-slot equipment record: the equipped card, ammo left if counted, and actual
 * versus displayed reload turns.
 */
using Impeller;
using ProtoBuf;

namespace IroncladWar
{
    [ProtoContract]
    public class IW_EquipmentState
    {
        [ProtoMember (1)] public IW_CardType Card;
        [ProtoMember (2)] public Maybe<int> AmmoRemaining;
        [ProtoMember (3)] public int ReloadTurnsRemainingActual;
        [ProtoMember (4)] public int ReloadTurnsRemainingDisplayed;
    }
}
