/*
 * Flies a glider effect from an offset start point to a target, then plays the animator state
 * named exactly Land or Crash. LandOrCrashFinish despawns it and runs the stored callback once.
 */
using DG.Tweening;
using Impeller;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using System;

namespace IroncladWar
{
	public class IroncladWar_GliderDeploy : MonoBehaviour
	{
		public enum LandOrCrash
		{
			Land,
			Crash
		}
		
		[SerializeField]
		private float _spawnOffsetY;
		[SerializeField]
		private float _flyDuration;
		
		private Transform _transform;
		private Animator _animator;
		private Action _action;
		
		private void Awake ()
		{
			_transform = transform;
			_animator = GetComponent<Animator> ();
		}
		
		private void LandOrCrashFinish ()
		{
			if (_action != null) {
				IW_GameConstants._effectPoolName.Despawn (_transform);
				_action ();
				// Clearing the callback makes further calls do nothing until the next Fly.
				_action = null;
			}
		}
		
		public void Fly (Vector3 startPos, Vector3 endPos, LandOrCrash result, Action action)
		{
			_action = action;
			_animator.Play ("Loop", 0, 0f);
			startPos.y += _spawnOffsetY;
			_transform.position = startPos;
			_transform.DOMove (endPos, _flyDuration).OnComplete ((
				() => _animator.Play (result.ToString (), 0, 0f)));
		}
	}
}
