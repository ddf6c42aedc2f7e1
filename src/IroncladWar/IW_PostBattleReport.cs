using System.Collections.Generic;
using Impeller;
using ProtoBuf;

namespace IroncladWar {
	[ProtoContract]
	public sealed class IW_PostBattleReport {
		[ProtoMember(1)]
		public Maybe<TeamChoice> WinningTeam;
		[ProtoMember(2)]
		public GameMode GameMode;
		[ProtoMember(3)]
		public bool HadTeammate;
		[ProtoMember(4)]
		public TeamChoice YourTeam;
		/// <summary>
		/// Tags 5 and 7 are not used, and tag 6 is still held by the field below; changing used
		/// numbers breaks reports already serialised.
		/// </summary>
		[ProtoMember(8)]
		public bool ShowTutorialFailureHint;
		[ProtoMember(9)]
		public Maybe<IW_StoryType> StoryToShowAfterMission;

		//	where dictionary[i][j] is a list of ids of the unit associated with that index.
		[ProtoMember(6)]
		private Dictionary<int, Dictionary<TeamChoice, List<int>>> matchGraphsDeprecated = new Dictionary<int, Dictionary<TeamChoice, List<int>>> ();
	}
}
