/*
 * Immutable six-item tuple holding each value in a readonly field, with hash and equality that
 * walk all six items in order.
 */
using System;

namespace System
{
	public class Tuple<T1, T2, T3, T4, T5, T6>
	{
		public readonly T1 Item1;
		public readonly T2 Item2;
		public readonly T3 Item3;
		public readonly T4 Item4;
		public readonly T5 Item5;
		public readonly T6 Item6;

		public Tuple(T1 t1, T2 t2, T3 t3, T4 t4, T5 t5, T6 t6)
		{
			this.Item1 = t1;
			this.Item2 = t2;
			this.Item3 = t3;
			this.Item4 = t4;
			this.Item5 = t5;
			this.Item6 = t6;
		}

		/// <summary>
		/// Each step multiplies by 23 and adds the next item's hash, so item order matters; the int
		/// math wraps on overflow in the default unchecked context.
		/// </summary>
		public override int GetHashCode ()
		{
			int hash = 17;
			hash = hash * 23 + this.Item1.GetHashCode ();
			hash = hash * 23 + this.Item2.GetHashCode ();
			hash = hash * 23 + this.Item3.GetHashCode ();
			hash = hash * 23 + this.Item4.GetHashCode ();
			hash = hash * 23 + this.Item5.GetHashCode ();
			hash = hash * 23 + this.Item6.GetHashCode ();
			return hash;
		}

		public override bool Equals (object obj)
		{
			if (obj == null || obj.GetType () != typeof (Tuple<T1, T2, T3, T4, T5, T6>))
				return false;

			var that = (Tuple<T1, T2, T3, T4, T5, T6>)obj;
			// Every item's Equals is called on the item itself, so none may be null.
			return this.Item1.Equals (that.Item1)
					&& this.Item2.Equals (that.Item2)
					&& this.Item3.Equals (that.Item3)
					&& this.Item4.Equals (that.Item4)
					&& this.Item5.Equals (that.Item5)
					&& this.Item6.Equals (that.Item6);
		}
	}
}
