/*
 * Maps Direction values to grid offsets and to their opposites.
 */
using UnityEngine;

namespace Impeller
{
    public static class DirectionExtensions
    {
        /// <summary>
        /// The two directions along the J axis.
        /// </summary>
        public static Direction[] VerticalDirections = { Direction.Up, Direction.Down };
        public static Index2 ToIndex2(this Direction direction)
        {
            switch (direction)
            {
                case Direction.None:     return new Index2(0, 0);
                case Direction.Left:     return new Index2(-1, 0);
                case Direction.Right:    return new Index2(1, 0);
                case Direction.Up:       return new Index2(0, -1);
                case Direction.UpLeft:   return new Index2(-1, -1);
                case Direction.UpRight:  return new Index2(1, -1);
                case Direction.Down:     return new Index2(0, 1);
                case Direction.DownLeft: return new Index2(-1, 1);
                case Direction.DownRight:return new Index2(1, 1);
                default: throw new ImpellerException();
            }
        }

        /// <summary>
        /// Only the four straight directions have opposites here; None, every diagonal and any
        /// other value give None.
        /// </summary>
        public static Direction Opposite(this Direction direction)
        {
            switch (direction)
            {
                case Direction.Left:     return Direction.Right;
                case Direction.Right:    return Direction.Left;
                case Direction.Up:       return Direction.Down;
                case Direction.Down:     return Direction.Up;
                default:                 return Direction.None;
            }
        }
    }
}
