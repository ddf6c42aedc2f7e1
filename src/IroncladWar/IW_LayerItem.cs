/*
 * Wraps a composed battlefield layer so that layer items can be sorted by SortOrder. A layer built
 * without a square is placed at Index2.Zero.
 */
using System;
using Impeller;

namespace IroncladWar
{
    public struct IW_LayerItem : IComparable<IW_LayerItem>
    {
        public readonly IW_ComposedLayer Layer;

        public IW_LayerItem(BattlefieldLayer layer) : this(layer, Maybe.Nothing) { }

        public IW_LayerItem(BattlefieldLayer layer, Maybe<Index2> square)
        {
            this.Layer = new IW_ComposedLayer(layer, square.Or(Index2.Zero));
        }

        public IW_LayerItem(IW_ComposedLayer layer)
        {
            this.Layer = layer;
        }

        public int CompareTo(IW_LayerItem other)
        {
            // Subtracting the sort orders puts the lower SortOrder first; equal orders compare as
            // 0.
            return this.Layer.SortOrder - other.Layer.SortOrder;
        }
    }
}
