/*
 * Stores a fixed-size two-dimensional grid in one flat array, row by row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Impeller
{
    public sealed class Grid<T>
    {
        private Range2 range;
        private T[] cells;

        public Grid(Index2 size)
        {
            InitializeArrays(size);
        }

        public Index2 Size { get { return range.End; } }

        public T this[Index2 index]
        {
            get {
                // The flat index is I + J * Size.I, so with Size (4, 3) index (1, 2) is cell 9.
                // Axes aren't checked separately, so (4, 0) reads cell (0, 1); use Get or
                // ContainsIndex to check first.
                return cells[index.I + index.J * Size.I];
            }
            set {
                cells[index.I + index.J * Size.I] = value;
            }
        }

        public IEnumerable<Tuple<Index2, T>> Items
        {
            get {
                foreach (var index in range.Indices)
                { yield return Tuple.Create(index, this[index]); }
            }
        }

        public bool ContainsIndex(Index2 index)
        {
            return index.I >= 0 && index.I < Size.I && index.J >= 0 && index.J < Size.J;
        }

        public Maybe<T> Get(Index2 index)
        {
            // Returns Nothing outside the range instead of indexing.
            return range.Contains(index) ? this[index].ToMaybe() : Maybe.Nothing;
        }

        public void Fill(Func<Index2, T> fillCell)
        {
            foreach (var index in range.Indices)
            { this[index] = fillCell(index); }
        }

        private void InitializeArrays(Index2 size)
        {
            range = Range2.FromZeroTo(size);
            // Cells start as default(T).
            cells = new T[size.I * size.J];
        }
    }
}
