/*
 * Keeps a global registry of archetype flavors keyed by content ID, plus a protobuf surrogate that
 * serializes an archetype as only its ID and resolves it back through that registry. Flavors must
 * be registered through RegisterFlavor before a surrogate holding their ID is converted back,
 * because GetByID calls Verify.Fail on unknown IDs. Lookups scan the list linearly in registration
 * order.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Impeller;

namespace IroncladWar
{
	[ProtoContract]
	public struct IW_ArchetypeSurrogate<T> where T : IW_IArchetype
	{
		[ProtoMember(1)]
		public IW_ContentID ID;

		public static implicit operator T(IW_ArchetypeSurrogate<T> sur)
		{
			return (T) IW_Archetypes.GetByID(sur.ID);
		}

		public static implicit operator IW_ArchetypeSurrogate<T>(T arch)
		{
			// A null archetype is stored as the default ID.
			return new IW_ArchetypeSurrogate<T>
			{
				ID = arch == null ? default(IW_ContentID) : arch.ContentID,
			};
		}
	}

	public static class IW_Archetypes
	{
		/// <summary>
		/// Returns the first entry whose key matches; on a miss, value is null and the result is
		/// false.
		/// </summary>
		private static bool ContainsKey(IW_ContentID key, out IW_IArchetype value)
		{
			var found = false;
			value = null;
			for (var i = 0; i < Known.Count; i += 1)
			{
				if (Known[i].Key.Equals(key))
				{
					found = true;
					value = Known[i].Value;
					break;
				}
			}

			return found;
		}

		public static IW_IArchetype GetByID(IW_ContentID id)
		{
			IW_IArchetype item;
			var willExist = ContainsKey(id, out item);
			if (!willExist)
				Verify.Fail("unknown archetype ({0}/{1})",
					(int)id.Archetype, (int)id.Instance);

			return item;
		}

		#region Per Archetype
		private class KeyAndValue
		{
			public IW_ContentID Key;
			public IW_IArchetype Value;

			public KeyAndValue(IW_ContentID key, IW_IArchetype value)
			{
				Key = key;
				Value = value;
			}
		}

		private static List<KeyAndValue> Known = new List<KeyAndValue>();

		/// <summary>
		/// Builds a new list on each call, in registration order, holding every flavor assignable
		/// to T.
		/// </summary>
		public static List<T> GetByType<T>()
		{
			var res = new List<T>();

			for (var i = 0; i < Known.Count; i += 1)
			{
				var value = Known[i].Value;
				if (value is T)
					res.Add((T) value);
			}
			return res;
		}

		public static void RegisterFlavor<T>(Archetype arch, T inst, IW_IArchetype flavor) where T : struct
		{
			try
			{
				var key = IW_ContentID.Make(arch, inst);

				IW_IArchetype exist;
				// The duplicate check runs before the flavor is modified.
				Verify.Require(!ContainsKey(key, out exist),
					"each flavor definition must have a unique ID");

				// The ID is set before derived values and validation run, and the entry is added
				// only after they finish. A flavor whose steps throw is therefore never
				// registered.
				flavor.ContentID = key;
				flavor.CalculateDerivedValues();
				if (IW_GameConstants.IsDebugBuild)
				{
					flavor.Validate();
				}
				Known.Add(new KeyAndValue(key, flavor));
			}
			catch (Exception)
			{
				// On any exception the flavor is not added, and its string form is shown as the
				// start menu tip.
				IW_Creator.Instance().StartMenuWidget._tip.text = flavor.ToString();
			}
		}
		#endregion
	}
}
