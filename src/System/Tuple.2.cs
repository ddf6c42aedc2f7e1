/*
 * Immutable three-item tuple with readonly fields, whose hash and equality follow the three items
 * in order.
 */
using System;

namespace System
{
	public class Tuple<T1, T2, T3>
	{
		public readonly T1 Item1;
		public readonly T2 Item2;
		public readonly T3 Item3;

		public Tuple(T1 t1, T2 t2, T3 t3)
		{
			this.Item1 = t1;
			this.Item2 = t2;
			this.Item3 = t3;
		}

		public override int GetHashCode ()
		{
			int hash = 17;
			hash = hash * 23 + this.Item1.GetHashCode ();
			hash = hash * 23 + this.Item2.GetHashCode ();
			hash = hash * 23 + this.Item3.GetHashCode ();
			return hash;
		}

		public override bool Equals (object obj)
		{
			// Only an object of exactly this closed type can match; a derived instance returns
			// false even with equal items.
			if (obj == null || obj.GetType () != typeof (Tuple<T1, T2, T3>))
				return false;

			var that = (Tuple<T1, T2, T3>)obj;
			return this.Item1.Equals (that.Item1)
					&& this.Item2.Equals (that.Item2)
					&& this.Item3.Equals (that.Item3);
		}
	}
}
