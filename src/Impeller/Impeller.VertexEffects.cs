/*
 * Vertex settings with defaults of identity transform, position flooring on and white color.
 */
using UnityEngine;

namespace Impeller {

public sealed class VertexEffects {

	public Matrix4 Transform = Matrix4.Identity;
	public bool FloorPositions = true;
	public Color32 Color = UnityEngine.Color.white;
}
}
