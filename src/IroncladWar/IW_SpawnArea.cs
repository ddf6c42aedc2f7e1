/*
 * Describes a spawn area as column X plus rows Y; Squares lazily yields one Index2 per Y entry,
 * none for Empty.
 */
using System.Collections.Generic;
using System.Linq;
using Impeller;
using ProtoBuf;

namespace IroncladWar
{
	public sealed class IW_SpawnArea {
		public int X;
		public int[] Y;
		
		public IW_SpawnArea(int x, int[] y)
		{
			this.X = x;
			this.Y = y;
		}

		public static readonly IW_SpawnArea Empty = new IW_SpawnArea(0, new int[0]);

		public IEnumerable<Index2> Squares {
			get { return from y in Y select new Index2(X, y); }
		}
	}
}
