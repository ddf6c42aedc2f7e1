/*
 * Lets protobuf serialize a Vector4 through implicit conversions to and from a surrogate, which
 * adds W as member 4 to the base X, Y and Z.
 */
namespace Impeller
{
	#region Classes
	[System.Diagnostics.DebuggerDisplay("{X}, {Y}, {Z}, {W}")]
	[global::ProtoBuf.ProtoContract()]
	public class Vector4Surrogate : Vector3Surrogate
	{


		[global::ProtoBuf.ProtoMember(4)]
		public float W;
		public static implicit operator Vector4(Vector4Surrogate sur)
		{
			return new Vector4(sur.X, sur.Y, sur.Z, sur.W);
		}

		public static implicit operator Vector4Surrogate(Vector4 vec)
		{
		  return new Vector4Surrogate
		  {
			 X = vec.X,
			 Y = vec.Y,
			 Z = vec.Z,
			 W = vec.W
		  };
		}
	}
	#endregion
}
