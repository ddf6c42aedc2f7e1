using Impeller;
using UnityEngine;

namespace IroncladWar
{
/// <summary>
/// Despawns this GameObject into poolName once its one-shot animation has played through.
/// </summary>
public class IroncladWar_DespawnOnComplete : MonoBehaviour
{
	public string poolName;

	[SerializeField] private float _animationLength = 1f;

	private void OnEnable()
	{
		// poolName is set by the spawner right after Spawn, before the animation ends.
		Transform trans = transform;
		LeanTween.delayedCall(_animationLength, () => { if (poolName != null) Utility.Despawn(poolName, trans); });
	}
}
}
