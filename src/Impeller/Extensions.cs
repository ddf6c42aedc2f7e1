/*
 * Picks a random sound from an array through one shared RandomGenerator, optionally playing it at
 * once.
 */
namespace Impeller
{
    public static class Extensions
    {
        private static readonly RandomGenerator Random = new RandomGenerator();

        public static ISoundHandle GetRandom(this ISoundHandle[] sounds)
        { return Random.Choice(sounds); }

        public static void PlayRandom(this ISoundHandle[] sounds)
        { Random.Choice(sounds).Play(); }
    }
}
