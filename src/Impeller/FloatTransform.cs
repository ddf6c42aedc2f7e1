/*
 * Wraps a float so it can be interpolated through ILerpable; Lerp passes both values, the blend
 * and the interpolation function to Utility.Interp, and implicit conversions make it
 * interchangeable with float.
 */
namespace Impeller
{
    public struct FloatTransform : ILerpable<FloatTransform>
    {
        private readonly float Value;

        public FloatTransform(float value)
        {
            Value = value;
        }

        #region ILerpable[FloatTransform] Members

        public FloatTransform Lerp(FloatTransform after, float blend, InterpFunc interpFunc)
        {
            return new FloatTransform( Utility.Interp(Value, after.Value, blend, interpFunc));
        }

        #endregion

        #region Operators

        public static implicit operator FloatTransform(float value) { return new FloatTransform(value);}
        public static implicit operator float(FloatTransform value) { return value.Value;}

        #endregion
    }
}
