/*
 * Holds an entity together with its Index2 grid location in two public fields, both set by the
 * constructor.
 */
using Impeller;

namespace IroncladWar
{
    public sealed class IW_MarcherAndLocation
    {
        public Index2 Location;
        public IW_Entity Marcher;

        public IW_MarcherAndLocation(Index2 location, IW_Entity marcher)
        {
            Location = location;
            Marcher = marcher;
        }
    }
}
