/*
 * Fades the sprite's alpha to 0 with DOTween over _duration after waiting _waitTime, then returns
 * its transform to the UI pool. Begin first restores the colour captured in Awake, so a reused
 * pooled instance starts fully visible again.
 */
using DG.Tweening;
using Impeller;
using UnityEngine;
using Sprite = UnityEngine.Sprite;

namespace IroncladWar
{
/// <summary>
/// Despawns this GameObject from a Pool after all of the animations are complete
/// </summary>
public class IroncladWar_DespawnAfterFadeOut : MonoBehaviour
{
	private SpriteRenderer _spriteRenderer;
	private Color _color;
	private GameObject _gameObject;
	private Transform _transform;
	
	[SerializeField] private Sprite[] _sprites;
	[SerializeField] private float _waitTime = 5f;
	[SerializeField] private float _duration = 1f;
	
	private void Awake()
	{
		_spriteRenderer = GetComponent<SpriteRenderer>();
		_color = _spriteRenderer.color;
		_gameObject = gameObject;		
		_transform = transform;
	}
	
	public void Begin()
	{
		_spriteRenderer.color = _color;
		_spriteRenderer.DOFade(0f, _duration).SetDelay(_waitTime).SetEase(Ease.Linear)
		.OnComplete(() => Utility.Despawn(IW_GameConstants._uiPersistPoolName, _transform));
	}
}
}
