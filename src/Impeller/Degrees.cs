/*
 * Holds an angle in degrees as a float. Floats and doubles convert in only explicitly, while a
 * Degrees converts implicitly to float and explicitly to Radians through
 * MathHelper.DegreesToRadians; the arithmetic operators return Degrees.
 */
using System.Diagnostics;

namespace Impeller
{
    [DebuggerDisplay("{value} degrees")]
    public struct Degrees
    {
        private readonly float value;

        public Degrees(float value)
        {
            this.value = value;
        }

        /// <summary>
        /// Narrows to float, so precision beyond float is lost.
        /// </summary>
        public Degrees(double value)
        {
            this.value = (float)value;
        }

        public override string ToString()
        {
            // One optional decimal: 12.34 prints as 12.3° and 90 as 90°.
            return string.Format("{0:0.#}°", value);
        }

        public static explicit operator Degrees(float value)
        {
            return new Degrees(value);
        }

        public static explicit operator Degrees(double value)
        {
            return new Degrees(value);
        }

        public static explicit operator Radians(Degrees angle)
        {
            return (Radians)MathHelper.DegreesToRadians(angle.value);
        }

        /// <summary>
        /// Lets a Degrees be passed wherever a float is expected, dropping the unit.
        /// </summary>
        public static implicit operator float(Degrees angle)
        {
            return angle.value;
        }

        public static Degrees operator -(Degrees angle)
        {
            return (Degrees)(-angle.value);
        }

        public static Degrees operator +(Degrees left, Degrees right)
        {
            return new Degrees(left.value + right.value);
        }

        public static Degrees operator -(Degrees left, Degrees right)
        {
            return new Degrees(left.value - right.value);
        }

        public static Degrees operator *(float left, Degrees right)
        {
            return new Degrees(left * right.value);
        }

        public static Degrees operator *(Degrees left, float right)
        {
            return new Degrees(left.value * right);
        }

        public static Degrees operator /(Degrees left, float right)
        {
            return new Degrees(left.value / right);
        }

        /// <summary>
        /// The C# remainder keeps the left operand's sign: -30 % 360 stays -30, so this does not
        /// map angles into 0 to 360.
        /// </summary>
        public static Degrees operator %(Degrees left, float right)
        {
            return new Degrees(left.value % right);
        }
    }
}
