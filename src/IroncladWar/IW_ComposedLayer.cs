using Impeller;

namespace IroncladWar
{
	#pragma warning disable 282
	// NOTE: the setters here affect the sort order of composition, not of
	//       battlefield indexing. To change battlefield indexing, store
	//       the owner item's square in one of its components.
	public struct IW_ComposedLayer
	{
		/// <summary>
		/// Square is set only for lane and foreground layers; other layers sort by the layer bits
		/// alone.
		/// </summary>
		public IW_ComposedLayer(BattlefieldLayer layer) : this(layer, Maybe.Nothing) {}
		public IW_ComposedLayer(BattlefieldLayer layer, Maybe<Index2> square)
		{
			this.sortOrder = (int)layer;
			if (layer.HasFlag(BattlefieldLayer.Group_Lanes) || layer.HasFlag(BattlefieldLayer.Group_Foreground))
			{
				this.Square = square.Or(Index2.Zero);
			}
		}
		public IW_ComposedLayer(int sortOrder) { this.sortOrder = sortOrder; }

		private int sortOrder;

		public int SortOrder { get { return this.sortOrder; } }
	    public BattlefieldLayer Layer 
	    {
	    	get { return (BattlefieldLayer)((this.SortOrder) & ~0x00F0000F); } 
	    	set { this.sortOrder = (this.SortOrder & 0x00F0000F) | (int)value; } 
	    }
	    public Index2 Square
	    {
	    	get { return new Index2((this.SortOrder & 0xF), ((this.SortOrder >> 20) & 0xF)); }
	    	// Only 4 bits per axis are kept, so square coordinates above 15 wrap. Example: I=17 is
	    	// stored as 1.
	    	set { this.sortOrder = (int)this.Layer | (value.I & 0xF) | ((value.J & 0xF) << 20); }
	    }

	    public static int GetSortOrder(BattlefieldLayer layer, Maybe<Index2> square)
	    {
			var sortOrder = (int)layer;
			square = square.Or(Index2.Zero);
			// J is shifted by 11 here, not 20 as in Square, so this result does not decode through
			// the Square getter.
			sortOrder = (int)layer | (square.Value.I & 0xF) | ((square.Value.J & 0xF) << 11);
			return sortOrder;
	    }
	} // end struct IW_ComposedLayer
	#pragma warning restore 282
} // end namespace IroncladWar
