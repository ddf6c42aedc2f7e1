using System;
using System.Collections.Generic;
using System.Linq;
using Impeller;
using UnityEngine;
using Sprite = UnityEngine.Sprite;

namespace IroncladWar
{
	/// <summary>
	/// A weapon's range, drawn as a pattern of rows split by '/': 'X' is a square hit, 'O' the
	/// attacker, anything else an empty square. Without an 'O' the attacker stands just left of the
	/// middle row, so "X" is the square straight ahead and "XX" the two ahead. Offsets are for
	/// the left team (I forward, J down a lane), nearest first; callers mirror I for the right team.
	/// </summary>
	public sealed class IW_AttackRange
	{
		public sealed class RangeSprites
		{
			public Sprite Normal;
			public Sprite Buff;
			public Sprite Reloading;
		}

		private const float IconSpacing = 12f;

		private readonly string name;
		private readonly Index2[] offsets;
		private RangeSprites sprites;

		public IW_AttackRange(string pattern)
		{
			string[] rows = pattern.Split('/');
			int originRow = Array.FindIndex(rows, row => row.Contains('O'));
			Index2 origin = originRow >= 0 ? new Index2(rows[originRow].IndexOf('O'), originRow) : new Index2(-1, rows.Length / 2);
			var found = new List<Index2>();
			for (int j = 0; j < rows.Length; j++) {
				for (int i = 0; i < rows[j].Length; i++) {
					if (rows[j][i] == 'X') {
						found.Add(new Index2(i - origin.I, j - origin.J));
					}
				}
			}
			offsets = found.OrderBy(Distance).ToArray();
			name = pattern.Replace('/', '_');
		}

		public IEnumerable<Index2> Offsets { get { return offsets; } }

		public RangeSprites Sprites
		{
			get
			{
				if (sprites == null) {
					sprites = new RangeSprites { Normal = LoadSprite("Normal"), Buff = LoadSprite("Buff"), Reloading = LoadSprite("Reloading") };
				}
				return sprites;
			}
		}

		/// <summary>
		/// Keeps nearer squares first and shuffles the squares at the same distance, so ties
		/// between targets are broken at random.
		/// </summary>
		public static IEnumerable<Index2> ShuffleAttackOffsets(IEnumerable<Index2> offsets, RandomGenerator random)
		{
			var shuffled = new List<Index2>();
			foreach (var group in offsets.GroupBy(Distance).OrderBy(g => g.Key)) {
				List<Index2> ring = group.ToList();
				random.Shuffle(ring);
				shuffled.AddRange(ring);
			}
			return shuffled;
		}

		/// <summary>
		/// Places one range icon per square hit under parent, laid out as the pattern reads.
		/// </summary>
		public void CreateAttackRange(Transform parent)
		{
			Transform prefab = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_RangeIcon);
			foreach (Index2 offset in offsets) {
				Transform icon = Impeller.Utility.Spawn(IW_GameConstants._uiPersistPoolName, prefab, parent);
				icon.localPosition = new UnityEngine.Vector3(offset.I * IconSpacing, -offset.J * IconSpacing, 0f);
			}
		}

		private static int Distance(Index2 offset)
		{
			return Math.Abs(offset.I) + Math.Abs(offset.J);
		}

		private Sprite LoadSprite(string kind)
		{
			return Resources.Load<Sprite>("UI/Range_" + name + "_" + kind);
		}
	}
}
