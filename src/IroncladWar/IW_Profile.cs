/*
 * Persists one player's profile, keyed by the platform player ID. The profile holds up to four
 * save slots, and each slot stores card unlock counts, upgrade progress, decks, story progress,
 * skirmish results and mission rewards. GetOrCreate moves a file from an alternate location if
 * needed, loads the profile, assigns an ID and saves. Slots are created lazily. Every access
 * through Slot, Slots or GetOrCreateSlot calls Init, which binds the slot back to its profile and
 * index; ProfileSlot.Delete depends on that binding. Save writes the whole profile and then runs
 * each achievement checker against the current slot. IW_QuickSkirmishUnlocks maps skirmish win
 * counts to unlocked cards.
 */
using Impeller;
using static Impeller.Global;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
namespace IroncladWar
{
	//===============================================================
	// IW_Profile
	// Saves this user's collected cards, campaign progress, and user
	// settings. IW_Profile stores a single profile, which can be linked
	// against either a Steam ID. All profiles are automatically persisted
	// by the game.
	//---------------------------------------------------------------
	[ProtoContract]
	[IW_PersistenceSettings(version: 1, singletonFilename: "profile", path: null, extension: "zidata", format: StorageFormat.ProtoBuf, indentJson: false)]
	public class IW_Profile : IW_IPersistent
	{
		[ProtoMember(2)]
		public int Version { get; set; }

		/// <summary>
		/// GetOrCreateSlot clamps slot indices against SlotCount - 1, and a lazily created slot
		/// array has this length.
		/// </summary>
		public const int SlotCount = 4;
		/// <summary>
		/// Zero means no ID has been assigned yet; GetOrCreate replaces it with a random ID.
		/// </summary>
		[ProtoMember(3)] public long UniqueID;
		/// <summary>
		/// Index read by Slot and by the achievement check in Save.
		/// </summary>
		[ProtoMember(4)] int currentSlot;
		/// <summary>
		/// This stays null until first accessed. An empty Maybe entry marks an unused slot.
		/// </summary>
		[ProtoMember(5)] Maybe<ProfileSlot>[] slots;

		// Helpers for accessing slots.
		public ProfileSlot Slot
		{
			get { return GetOrCreateSlot(currentSlot); }
		}

		public IEnumerable<KeyValuePair<int, Maybe<ProfileSlot>>> Slots
		{
			get
			{
				// Allocating here lets a profile with no stored slots still enumerate SlotCount
				// empty entries.
				if (slots == null)
					slots = new Maybe<ProfileSlot>[SlotCount];

				for (int i = 0; i < slots.Length; i++)
				{
					// Filled slots are bound before being yielded, so consumers see their Profile
					// and SlotID set. Empty entries are yielded as they are.
					if (slots[i].HasValue)
						slots[i].Value.Init(this, i);
					yield return new KeyValuePair<int, Maybe<ProfileSlot>>(i, slots[i]);
				}
			}
		}

		public ProfileSlot GetOrCreateSlot(int slot)
		{
			slot = Utility.Clamp(0, SlotCount - 1, slot);

			if (slots == null)
				slots = new Maybe<ProfileSlot>[SlotCount];

			var existingOrNewSlot = slots[slot];
			if (!existingOrNewSlot.HasValue)
			{
				// The new slot is written back into the array and saved at once, so merely reading
				// Slot can cause a save.
				existingOrNewSlot = slots[slot] = new ProfileSlot();
				Save();
			}

			// Binding on every call covers slots that came from disk and have not yet been bound.
			existingOrNewSlot.Value.Init(this, slot);
			return existingOrNewSlot.Value;
		}

		public void DeleteSlot(int slot, bool backup = true)
		{
			// Unlike GetOrCreateSlot, this does not allocate the array, so slots must be non-null
			// before calling.
			slot = Utility.Clamp(0, slots.Length - 1, slot);
			if (slots[slot].HasValue && backup)
			{
				// The backup is a shallow clone with a fresh slot array that holds only the
				// deleted slot, which is also its current slot. For index 1, the file name starts
				// "save_slot-2-backup_".
				var backupOfSlot = (IW_Profile)MemberwiseClone();
				backupOfSlot.slots = new Maybe<ProfileSlot>[SlotCount];
				backupOfSlot.slots[slot] = slots[slot];
				backupOfSlot.currentSlot = slot;
				IW_Persistence.Save(backupOfSlot, string.Format("save_slot-{0}-backup_{1}", slot + 1, Utility.CurrentTimestamp), SteamID.CurrentPlayer.ID.ToString());
			}
		
			// If the current slot was deleted, the lowest-numbered remaining filled slot becomes
			// current. For example, with slots 0 and 2 filled, deleting 0 makes 2 current.
			slots[slot] = Maybe.Nothing;
			if (currentSlot == slot)
			{
				for (int other = 0; other < slots.Length; other++)
				{
					if (slots[other].HasValue)
					{
						currentSlot = other;
						break;
					}
				}

				// When no filled slot remains, index 0 is selected. A later Slot access then
				// creates an empty slot there.
				if (currentSlot == slot)
					currentSlot = 0;
			}

			Save();
		}

		public void UpdateTo(int newVersion)
		{
		}

		public bool PostLoad()
		{
			// This returns true if at least one filled slot changed. Count runs every slot's
			// PostLoad, where Any would stop at the first true.
			return 0 != (from slot in Slots where slot.Value.HasValue select slot).Count(slot => slot.Value.Value.PostLoad());
		}

		public IW_Profile Save()
		{
			// Uses the same null name and player ID arguments that GetOrCreate loads with.
			IW_Persistence.Save(this, null, SteamID.CurrentPlayer.ID.ToString());
			// The guard stops a save from creating the current slot, since reading Slot on an
			// empty entry would create and save one.
			if (slots != null && slots[currentSlot].HasValue)
			{
				foreach (var achievement in IW_Archetypes.GetByType<IW_AchievementType>())
				{
					// Completed is called on every save where the checker passes.
					if (achievement.ProfileChecker(Slot))
						achievement.Completed();
				}
			}

			return this;
		}

		public static IW_Profile GetOrCreate()
		{
			var devID = SteamID.CurrentPlayer.ID.ToString();
			var fullPath = IW_Persistence.GetFullPath<IW_Profile>(null, devID);
			// The alternate location is a file named "<playerID>.zidata" in the parent of the
			// profile's directory. It is moved only when no file exists at the full path.
			var oldPathOfFileName = UnityUtilities.CombinePaths(new string[] { Path.GetDirectoryName(Path.GetDirectoryName(fullPath)), string.Format("{0}.zidata", devID) });
			if (!File.Exists(fullPath) && File.Exists(oldPathOfFileName))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
				File.Move(oldPathOfFileName, fullPath);
			}

			// The result is dereferenced without a null check.
			var profile = IW_Persistence.Load<IW_Profile>(null, devID);
			if (profile.UniqueID == 0)
				profile.UniqueID = Platform.CreateRandomID();
			// Saving here persists a newly assigned ID and runs the achievement checks.
			profile.Save();

			return profile;
		}

		[ProtoContract]
		public class ProfileSlot
		{
			[ProtoMember(1)]
			public long UniqueID;
			/// <summary>
			/// Points per card toward its upgrade; PartiallyUpgradeCard advances these.
			/// </summary>
			[ProtoMember(2)] public Dictionary<IW_CardType, int> UpgradeProgress = new Dictionary<IW_CardType, int>();

			/// <summary>
			/// Each (mission, event) pair is recorded once, so new-card tagging happens once per
			/// pair. BeatMission entries define which missions count as beaten.
			/// </summary>
			[ProtoMember(3)] public HashSet<UnlockProgressKey> UnlockProgress = new HashSet<UnlockProgressKey>();
			/// <summary>
			/// Cards in the order they were first unlocked, without duplicates.
			/// </summary>
			[ProtoMember(4)] public List<IW_CardType> UnlockOrder = new List<IW_CardType>();
			[ProtoMember(5)] public HashSet<IW_CardType> CardsTaggedAsNew = new HashSet<IW_CardType>();
			[ProtoMember(8)] HashSet<IW_StoryType> storiesSeen = new HashSet<IW_StoryType>();
			[ProtoMember(10)] Dictionary<long, IW_Deck> savedDecks = new Dictionary<long, IW_Deck>();
			[ProtoMember(11)] public Maybe<long> SelectedDeck = Maybe.Nothing;
			/// <summary>
			/// This only ever increases, so IDs of deleted decks are never reused.
			/// </summary>
			[ProtoMember(9)] long nextDeckID;
			[ProtoMember(14)] public Maybe<CardSortOrder> CardSortOrder = Maybe.Nothing;

			[ProtoMember(15)] public bool InstructionCardDismissed;
			[ProtoMember(16)] public SortedList<MatchResult, int> QuickSkirmishStatus = new SortedList<MatchResult, int>();
			[ProtoMember(18)] public bool CardUnlocks_UpgradeIntroduced;
			[ProtoMember(19)] public bool CardUnlocks_ChainCardIntroduced;
			[ProtoMember(20)] public bool Stage1Unlocked;
			[ProtoMember(21)] public Maybe<long> SelectedSecondDeck = Maybe.Nothing;
			[ProtoMember(22)] public bool MessageShown_AddInfantryToYourDeck;

			/// <summary>
			/// Copies available per card, capped at 4. PostLoad trims decks down to these counts.
			/// </summary>
			[ProtoMember(23)] public Dictionary<IW_CardType, int> UnlockInfo = new Dictionary<IW_CardType, int>(); //used for unlocking new cards
			[ProtoMember(24)] public IroncladWar_GuideWidget.GuideName guid;

			[ProtoMember(25)]
			public Dictionary<string,int> totalCoin=new Dictionary<string, int>();//used for store the number of coins

			[ProtoMember(26)] public bool CanViewRecommend;
			[ProtoMember(27)] public bool Stage2Unlocked;
			[ProtoMember(28)] public bool Stage3Unlocked;
			//mission getAward
			[ProtoMember(29)] public Dictionary<IW_MissionType,int> MissionAndGetAwardTimes=new Dictionary<IW_MissionType, int>();
			[ProtoMember(30)] public HashSet<IW_MissionType> MissionAndGetGift=new HashSet<IW_MissionType>();

			public ProfileSlot()
			{
				UniqueID = Impeller.Global.Platform.CreateRandomID();
			}

			public string Name { get { return string.Format("Slot {0}", SlotID + 1); } }
			public IW_Profile Profile { get; private set; }
			public int SlotID { get; private set; }

			public void Init(IW_Profile profile, int slotID)
			{
				// A slot already bound to this profile keeps its first SlotID, even if a different
				// index is passed later.
				if (Profile != profile)
				{
					Profile = profile;
					SlotID = slotID;
				}
			}

			public void UnlockCards(IW_CardAndNum[] cardUnlockConfig)
			{
				for (var i = 0; i < cardUnlockConfig.Length; i++)
				{
					var card = cardUnlockConfig[i].Card;
					// An InternalUse card ends processing, and any entries after it are ignored.
					if (card.qualityAndType == IW_CardType.QualityAndType.InternalUse) break;
					
					var cardnum = cardUnlockConfig[i].Num;
					if (UnlockInfo.ContainsKey(card))
					{
						var newcount = UnlockInfo[card] + cardnum;
						// The cap applies to the sum. For example, 3 existing copies plus 2
						// granted gives 4.
						newcount = newcount > 4 ? 4 : newcount;
						UnlockInfo[card] = newcount;
					}
					else
					{
						var newcount = cardnum > 4 ? 4 : cardnum;
						UnlockInfo.Add(card, newcount);
					}
				}
				
			}

			public void UnlockCards(IW_MissionType mission, CardUnlockEvent unlockEvent)
			{
				var cardUnlockConfig =mission.CardUnlockConfig;

				// Counts are added on every call, even when this progress key has already been
				// recorded; only the new-card tagging below is guarded.
				UnlockCards(cardUnlockConfig);
				
				var progressKey = new UnlockProgressKey(mission, unlockEvent);
				if (!UnlockProgress.Contains(progressKey))
				{
					UnlockProgress.Add(progressKey);
					foreach (var card in mission.GetCardsUnlockedByUnlockEvent(unlockEvent))
					{
						if (!UnlockOrder.Contains(card))
						{
							CardsTaggedAsNew.Add(card);
							UnlockOrder.Add(card);
						}
					}
				}
			}

			// Returns: did we upgrade this card to its next version, then unlock that?
			public bool PartiallyUpgradeCard(IW_CardType card, Action<int, int> progressCallback)
			{
				// GetOrAdd starts the card at 0 and assumes card.Upgrade has a value. With
				// RequiredPoints 3, the call that moves progress from 2 to 3 reports (3, 3) and
				// returns true. Later calls return false because 3 is not less than 3.
				if (UpgradeProgress.GetOrAdd(card, 0) < card.Upgrade.Value.RequiredPoints)
				{
					UpgradeProgress[card]++;
					progressCallback(UpgradeProgress[card], card.Upgrade.Value.RequiredPoints);
					if (UpgradeProgress[card] == card.Upgrade.Value.RequiredPoints)
					{
						var upgradedCard = card.Upgrade.Value.UpgradedCard;
						if (!UnlockOrder.Contains(upgradedCard))
							UnlockOrder.Add(upgradedCard);
						// The upgraded card is tagged new even if it already appeared in
						// UnlockOrder.
						CardsTaggedAsNew.Add(upgradedCard);
						return true;
					}
				}

				return false;
			}

			public IW_StoryType[] GetStoriesSeen()
			{
				return storiesSeen.ToArray();
			}

			public IW_MissionType[] GetBeatenMissions()
			{
				return (from x in UnlockProgress where x.UnlockEvent == CardUnlockEvent.BeatMission select x.Mission).ToArray();
			}

			public IW_StoryType[] GetAvailableStoryChapters(IW_CampaignType campaign)
			{
				// Missions are walked in campaign order, stopping after the first unbeaten one.
				// That mission's pre-mission story is still included. For example, with A beaten
				// and B not, the result is A-before, A-after, B-before.
				var beaten = GetBeatenMissions();
				var returnValue = new List<IW_StoryType>();
				foreach (var mission in campaign.Missions)
				{
					if (mission.StoryBeforeMission.HasValue)
						returnValue.Add(mission.StoryBeforeMission.Value);
					if (!beaten.Contains(mission))
						break;
					if (mission.StoryAfterMission.HasValue)
						returnValue.Add(mission.StoryAfterMission.Value);
				}

				return returnValue.ToArray();
			}

			// Deck management.
			public IEnumerable<System.Tuple<long, IW_Deck>> GetDecks()
			{
				foreach (var deck in savedDecks)
					yield return new Tuple<long, IW_Deck>(deck.Key, deck.Value);
			}

			public string NewDeckName()
			{
				var names = savedDecks.Values.Where(deck =>
				{
					// Only names containing this prefix count. Substring(5, Length - 6) drops the
					// five-character prefix and the final character. For example, names ending in
					// "(2)" and "(5)" produce "(6)", and an unparsable number counts as 0.
					return deck.Name.Contains("新建套牌(");
				}).Select(deck => deck.Name);
				int maxnum = 0;
				foreach (var name in names) 
				{
					int num = 0;
					string newName = name.Substring(5, name.Length - 6);
					int.TryParse(newName, out num);
					if (maxnum < num) 
					{
						maxnum = num;
					}
				}
				return "新建套牌(" + (maxnum + 1)+")";
            }

			public long NextDeckID { get { return nextDeckID; } } // Exposed for backwards compatibility checking.

			public long CreateDeck()
			{
				// The post-increment hands out the current value. The new deck starts with an
				// empty name.
				var creatingID = nextDeckID;
				nextDeckID++;
				savedDecks[creatingID] = new IW_Deck { Name = string.Empty };
				return creatingID;
			}

			//**根据套牌的名字获取可能重复的套牌的ID**//
			public List<long> GetDeckIDs(string deckName)
            {
				List<long> deckIDs = new List<long>();

				foreach (var savedDeck in savedDecks)
				{
					// Stored names are trimmed but deckName is not. Several IDs can match.
					if (savedDeck.Value.Name.Trim() == deckName)
						deckIDs.Add(savedDeck.Key);
				}

				return deckIDs;
            }

			public Maybe<IW_Deck> GetDeck(long deckID)
			{
				// Callers receive the result of Clone rather than the stored reference. UpdateDeck
				// is the path that replaces the stored entry.
				if (savedDecks.ContainsKey(deckID))
					return savedDecks[deckID].Clone();
				return Maybe.Nothing;
			}

			public void UpdateDeck(long deckID, IW_Deck newContents)
			{
				// deckID must already exist; CreateDeck is the only method here that adds IDs.
				Verify.Require(savedDecks.ContainsKey(deckID), "deck ID not found");
				savedDecks[deckID] = newContents.Clone();
			}

			public void DeleteDeck(long deckID)
			{
				Verify.Require(savedDecks.ContainsKey(deckID), "deck ID not found");
				savedDecks.Remove(deckID);
			}

			public Maybe<IW_Deck> GetSelectedDeck()
			{
				if (SelectedDeck.HasValue)
				{
					var id = SelectedDeck.Value;
					return GetDeck(id);
				}

				return Maybe.Nothing;
			}

			public Maybe<IW_Deck> GetSelectedSecondDeck()
			{
				if (SelectedSecondDeck.HasValue)
				{
					var id = SelectedSecondDeck.Value;
					return GetDeck(id);
				}

				return Maybe.Nothing;
			}

			// Quick skirmish statistics.
			public int GetQuickSkirmishWinCount()
			{
				// Returns 0 when no Win entry has been recorded.
				return QuickSkirmishStatus.Get(MatchResult.Win).Or(0);
			}

			public IEnumerable<IW_CardType> GetQuickSkirmishUnlockCards()
			{
				var quickSkirmishUnlockCount = GetQuickSkirmishWinCount();
				// Entry i unlocks at i + 1 wins. For example, 3 wins yields IndustrialChassis
				// twice and Banjo once.
				return from cardAndID in IW_QuickSkirmishUnlocks.CardsAndIDs where cardAndID.Num <= quickSkirmishUnlockCount select cardAndID.Card;
			}

			public bool PostLoad()
			{
				var didAnything = false;

				var beaten = UnlockInfo;
				// Drop any cards that are not unlocked in deck.

				foreach (var deck in savedDecks.Values)
				{
					// Distinct().ToArray() takes a snapshot so that removing cards does not
					// disturb the loop. For example, a card with 3 copies and an UnlockInfo count
					// of 1 loses two copies, and a card with no entry is removed entirely.
					foreach (var card in deck.Cards.Distinct().ToArray())
					{
						var expectedCount = beaten.Get(card).Or(0);
						while (deck.Cards.Where(c => c == card).Count() > expectedCount)
						{
							deck.Cards.Remove(card);
							didAnything = true;
						}
					}
				}

			
				return didAnything;
			}

			public void Delete()
			{
				// Profile is set only by Init, so this needs a slot obtained through the profile's
				// accessors.
				Profile.DeleteSlot(SlotID, true);
			}
		}

		[ProtoContract]
		public struct UnlockProgressKey
		{
			[ProtoMember(1)] public IW_MissionType Mission;
			[ProtoMember(2)] public CardUnlockEvent UnlockEvent;
			
			public UnlockProgressKey(IW_MissionType mission, CardUnlockEvent unlockEvent)
			{
				Mission = mission;
				UnlockEvent = unlockEvent;
			}
		}
	}

	public static class IW_QuickSkirmishUnlocks
	{
		#region CardUnlockSet data
		/// <summary>
		/// These 24 entries are in win order, and position i unlocks after i + 1 wins.
		/// </summary>
		static readonly IW_CardType[] UnlockProgression = { IW_CardTypes.IndustrialChassis, IW_CardTypes.IndustrialChassis, IW_CardTypes.Banjo, IW_CardTypes.Banjo, IW_CardTypes.Plow, IW_CardTypes.Plow, IW_CardTypes.Dynamite, IW_CardTypes.Dynamite, IW_CardTypes.VinVitae, IW_CardTypes.VinVitae, IW_CardTypes.IndustrialChassis, IW_CardTypes.IndustrialChassis, IW_CardTypes.Banjo, IW_CardTypes.Banjo, IW_CardTypes.Plow, IW_CardTypes.Plow, IW_CardTypes.Dynamite, IW_CardTypes.Dynamite, IW_CardTypes.VinVitae, IW_CardTypes.VinVitae, IW_CardTypes.HuntingCap, IW_CardTypes.TopHat, IW_CardTypes.HuntingCap, IW_CardTypes.TopHat };
		public static readonly IW_CardAndNum[] CardsAndIDs = UnlockProgression.Select((card, i) => new IW_CardAndNum(card, i + 1)).ToArray();

		public static readonly IW_CardUnlockSet All = new IW_CardUnlockSet(L._("SKIRMISH CHALLENGE"), L._("ONE CARD UNLOCKED FOR EACH WIN"), false, CardsAndIDs);
		#endregion
	}
}
