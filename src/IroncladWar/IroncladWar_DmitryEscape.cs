/*
 * Moves a pooled escape effect diagonally up past the battlefield grid and despawns it when the
 * move ends. Enabling it restarts the escape-start animation, and disabling it restores the local
 * position and mirrored scale for the next reuse.
 */
using DG.Tweening;
using Impeller;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar
{
	public class IroncladWar_DmitryEscape : MonoBehaviour
	{
		private Transform _transform;
		private Animator _animator;
		private readonly Vector3 _localPosition = Vector3.zero;
		private readonly Vector3 _localScale = new Vector3 (-1f, 1f, 1f);
		[SerializeField]
		private float _duration = 1f;
		
		private void Awake ()
		{
			_transform = transform;
			_animator = _transform.GetComponent<Animator> ();
		}
		
		private void StartMove ()
		{
			var battlefieldWidget = IW_Creator.Instance ().BattlefieldWidget;
			Vector3 position = _transform.position;
			float top = battlefieldWidget.gridTopRight.position.y;
			float distance = top - position.y;
			// _localScale.x is fixed at -1, so the offset is always +distance. Example: from (2,
			// 1) with top 4 and grid height 0.5, distance is 3 and the target is (5.5, 4.5).
			float positionX = position.x + (_localScale.x < 0 ? distance : -distance);
			float sizeY = battlefieldWidget.GetGridSize ().y;
			Vector3 to = new Vector3 (positionX + sizeY, top + sizeY, position.z);
			_transform.DOMove (to, _duration).OnComplete (delegate {
				IW_GameConstants._effectPoolName.Despawn (_transform);
			});
		}
		
		private void OnEnable ()
		{
			_animator.Play (IW_AnimationVariants.EscapeStart.Name, 0, 0);
		}
		
		private void OnDisable ()
		{
			_transform.localPosition = _localPosition;
			_transform.localScale = _localScale;
		}
	}
}
