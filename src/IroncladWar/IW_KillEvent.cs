/*
 * Battlefield event that records the loss of one unit; its death animation defaults to the generic
 * one.
 */
using System;
using Impeller;

namespace IroncladWar
{
    public sealed class IW_KillEvent : IW_BattlefieldEvent
    {
        public IW_Entity LostUnit;
        public Animation Animation = Animation.UnitDiesGenerically;

        public override string DebuggerDescription
        {
            get { return String.Format("lose unit"); }
        }
    }
}
