/*
 * A protobuf-serializable record of a unit about to be deployed: its board location, card type,
 * team, sprite swap and build-alternate flag.
 */
using Impeller;
using ProtoBuf;

namespace IroncladWar
{
    [ProtoContract]
    public sealed class IW_PendingDeployPreview
    {
        [ProtoMember(1)]
        public Index2 Location;
        [ProtoMember(2)]
        public IW_CardType Card;
        [ProtoMember(3)]
        public TeamChoice Team;
        [ProtoMember(4)]
        public bool SwappedStorySprite;
        [ProtoMember(5)]
        public bool BuildAlternate;

        /// <summary>
        /// The parameterless constructor lets the serializer create an empty instance before
        /// filling in its members.
        /// </summary>
        public IW_PendingDeployPreview()
        {
        }

        /// <summary>
        /// This constructor never sets BuildAlternate, so it keeps its default of false.
        /// </summary>
        public IW_PendingDeployPreview(Index2 location, IW_CardType card, TeamChoice team, bool swappedStorySprite)
        {
            Location = location;
            Card = card;
            Team = team;
            SwappedStorySprite = swappedStorySprite;
        }
    }
}
