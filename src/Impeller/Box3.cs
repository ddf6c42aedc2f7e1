using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.InteropServices;

namespace Impeller {
	[StructLayout(LayoutKind.Sequential)]
	public struct Box3 : I3DObject, IEquatable<Box3> {
		public static readonly Box3 Zero;
		public static readonly Box3 One = new Box3(Vector3.Zero, Vector3.One);
		public static readonly Box3 OneCentered = new Box3(-0.5f, -0.5f, -0.5f, 0.5f, 0.5f, 0.5f);

		public readonly Vector3 Min;
		public readonly Vector3 Max;

		public Box3(Vector3 min, Vector3 max) {
			Min = min;
			Max = max;
		}
		public Box3(float xMin, float yMin, float zMin, float xMax, float yMax, float zMax) {
			Min = new Vector3(xMin, yMin, zMin);
			Max = new Vector3(xMax, yMax, zMax);
		}

		public Box3 Bounds { get { return this; } }
		/// <summary>Width, depth, and height of the box.</summary>
		public Vector3 Size { get { return new Vector3(Max.X - Min.X, Max.Y - Min.Y, Max.Z - Min.Z); } }

		/// <summary>Returns a series of quadrilaterals that together form the faces of the 3D box.</summary>
		public IEnumerable<Quad3> Faces {
			// Built lazily from Min and Max on each enumeration.
			get {
				//Back-Left face
				yield return new Quad3(
					Min,
					Min.WithY(Max.Y),
					Max.WithZ(Min.Z),
					Min.WithX(Max.X)
				);
				//Back-Bottom face
				yield return new Quad3(
					Min,
					Min.WithZ(Max.Z),
					Max.WithX(Min.X),
					Min.WithY(Max.Y)
				);
				//Back-Right face
				yield return new Quad3(
					Min,
					Min.WithX(Max.X),
					Max.WithY(Min.Y),
					Min.WithZ(Max.Z)
				);
				//Front-Right face
				yield return new Quad3(
					Max,
					Max.WithZ(Min.Z),
					Min.WithY(Max.Y),
					Max.WithX(Min.X)
				);
				//Front-Left face
				yield return new Quad3(
					Max,
					Max.WithX(Min.X),
					Min.WithZ(Max.Z),
					Max.WithY(Min.Y)
				);
				//Front-Top face
				yield return new Quad3(
					Max,
					Max.WithY(Min.Y),
					Min.WithX(Max.X),
					Max.WithZ(Min.Z)
				);
			}
		}

		/// <summary>Returns a series of polygons that together form the faces of the 3D box.</summary>
		public IEnumerable<Polygon3> Polygons {
			get { return Faces.Select(face => face.AsPolygon3()); }
		}

		/// <summary>Expand the bounding box by a set amount around all edges.</summary>
		/// <param name="amount">Amount of pixels to expand the box.</param>
		[Pure]
		public Box3 Expand(float amount) {
			// Every face moves outward by amount, so each size component grows by twice amount.
			// For example, One expanded by 0.5 spans -0.5 to 1.5, size 2. A negative amount
			// shrinks the box.
			var amountVec = new Vector3(amount);
			return new Box3(
				Min - amountVec,
				Max + amountVec
			);
		}

		/// <summary>Returns a value indicating whether a point is within the bounding box.</summary>
		/// <param name="point">The point to check.</param>
		[Pure]
		public bool Contains(Vector3 point) {
			// Both bounds are inclusive, so points on a face count as inside. If Min exceeds Max
			// on any axis, no point is contained.
			return point.X >= Min.X && point.X <= Max.X
				&& point.Y >= Min.Y && point.Y <= Max.Y
				&& point.Z >= Min.Z && point.Z <= Max.Z;
		}

		/// <summary>Creates a bounding box which encapsulates the given vertexes.</summary>
		/// <param name="points">Points to get the bounding box of.</param>
		[Pure]
		public static Box3 BoundingPoints(IEnumerable<Vector3> points) {
			// Any() and the loop below each walk the sequence, so a lazy source is enumerated
			// twice. Empty input throws instead of returning a box built from the seed values.
			if (!points.Any()) {
				throw new ImpellerException("Cannot construct a Box3 bounding no vertexes!");
			}
			var topLeft = Vector3.Largest;
			var bottomRight = Vector3.Smallest;
			foreach (var point in points) {
				// topLeft gathers the per-axis minimum and bottomRight the maximum, so they become
				// Min and Max.
				topLeft = Vector3.ComponentMin(topLeft, point);
				bottomRight = Vector3.ComponentMax(bottomRight, point);
			}
			return new Box3(topLeft, bottomRight);
		}

		[Pure] public override string ToString() {
			// Prints the Min corner and the size, not Max.
			return string.Format("Pos: ({0}, {1}, {2}), Size: ({3}, {4}, {5})", Min.X, Min.Y, Min.Z, Size.X, Size.Y, Size.Z);
		}
		[Pure] public override bool Equals(object obj) {
			return obj is Box3 && Equals((Box3)obj);
		}
		[Pure] public override int GetHashCode() {
			return Min.GetHashCode() ^ Max.GetHashCode();
		}
		[Pure] public bool Equals(Box3 other) {
			return Min == other.Min && Max == other.Max;
		}
	}
}
