/*
 * Packs a content archetype and an instance number into one int, which protobuf stores as field 1;
 * the archetype takes the high 16 bits and the instance the low 16.
 */
using Impeller;
using ProtoBuf;
using System;
using System.Diagnostics;
using UnityEngine;

namespace IroncladWar
{
	[DebuggerDisplay("{DebuggerDisplay}")]
	[ProtoContract]
	public struct IW_ContentID
	{
		[ProtoMember(1)]
		public int ID;

		public IW_ContentID(int id) { this.ID = id; }

		public Archetype Archetype { get { return (Archetype)(ushort)(ID >> 16); } }
		public ushort Instance { get { return (ushort)(ID & 0xFFFF); } }
		public string DebuggerDisplay { get { return string.Format("0x{0:X}: (Archetype.{1}, {2})", ID, Archetype, Instance); } }

		/// <summary>
		/// Archetype 3 with instance 5 gives 0x30005; Convert.ToUInt16 throws for instances outside
		/// 0 to 65535.
		/// </summary>
		public static IW_ContentID Make<T>(Archetype arch, T inst) where T : struct
		{
			return new IW_ContentID((ushort)arch << 16 | Convert.ToUInt16(inst));
		}

		public override int GetHashCode() { return this.ID; }
	} // end struct IW_ContentID
} // end namespace IroncladWar
