/*
 * Immutable two-item tuple whose hash and equality combine both items in order; for ints (1, 2)
 * the hash is (17*23+1)*23+2 = 9018, while (2, 1) gives 9040.
 */
using System;

namespace System
{
	public class Tuple<T1, T2>
	{
		public readonly T1 Item1;
		public readonly T2 Item2;

		public Tuple(T1 t1, T2 t2)
		{
			this.Item1 = t1;
			this.Item2 = t2;
		}

		public override int GetHashCode ()
		{
			int hash = 17;
			hash = hash * 23 + this.Item1.GetHashCode ();
			hash = hash * 23 + this.Item2.GetHashCode ();
			return hash;
		}

		public override bool Equals (object obj)
		{
			if (obj == null || obj.GetType () != typeof (Tuple<T1, T2>))
				return false;

			var that = (Tuple<T1, T2>)obj;
			return this.Item1.Equals (that.Item1) && this.Item2.Equals (that.Item2);
		}
	}
}
