/*
 * Drives a mortar trap made of seven sprite layers and three animators. Awake checks the
 * serialized references and caches objects and transforms. SetSortOrders places each layer.
 * PlayAnimator restarts one animator; the barrel case also spawns a cannonball from the persistent
 * UI pool, which arcs toward the opposing side's ball marker and is then returned to the pool.
 * OnDisable puts the barrel back at rest.
 */
using Impeller;
using UnityEngine;
using Sprite = UnityEngine.Sprite;

namespace IroncladWar
{
	public class IroncladWar_TrapMortar : MonoBehaviour
	{
		/// <summary>
		/// Selects which of the three animators PlayAnimator restarts.
		/// </summary>
		public enum AnimatorType
		{
			Barrel,
			Fuse,
			FuseBurn
		}

		// base 精灵渲染层
		[SerializeField] private SpriteRenderer baseSpriteRenderer;

		// back 精灵渲染层
		[SerializeField] private SpriteRenderer backSpriteRenderer;

		// front 精灵渲染层
		[SerializeField] private SpriteRenderer frontSpriteRenderer;

		// barrel 精灵渲染层
		[SerializeField] private SpriteRenderer barrelSpriteRenderer;

		// fuse 精灵渲染层
		[SerializeField] private SpriteRenderer fuseSpriteRenderer;

		// barrelFire 精灵渲染层
		[SerializeField] private SpriteRenderer barrelFireSpriteRenderer;

		// fuse 精灵燃烧渲染层
		[SerializeField] private SpriteRenderer fuseBurnSpriteRenderer;

		// barrel 动画
		[SerializeField] private Animator barrelAnimator;

		// fuse 动画
		[SerializeField] private Animator fuseAnimator;

		[SerializeField] private Animator fuseBurnAnimator; // fuse 燃烧动画

		[HideInInspector] public GameObject selfGo;

		[HideInInspector] public Transform selfTrans;

		[HideInInspector] public GameObject barrelGo;

		[HideInInspector] public Transform barrelTrans;

		[HideInInspector] public GameObject fuseBurnGo;

		/// <summary>
		/// Decides which side the cannonball flies to. It must hold a team before a barrel shot,
		/// because PlayAnimator reads its Value.
		/// </summary>
		public Maybe<TeamChoice> OwnTeam = Maybe.Nothing;

		private void Awake()
		{
			// Any missing reference logs an error and returns here, so the cached public fields
			// below stay unset.
			if (baseSpriteRenderer == null || backSpriteRenderer == null || frontSpriteRenderer == null ||
			    barrelSpriteRenderer == null || fuseSpriteRenderer == null || barrelFireSpriteRenderer == null ||
			    fuseBurnSpriteRenderer == null)
			{
				Debug.LogError("SpriteRenderer 丢失");
				return;
			}

			if (barrelAnimator == null || fuseAnimator == null || fuseBurnAnimator == null)
			{
				Debug.LogError("Aniamtor 丢失");
				return;
			}

			// 缓存组件
			selfGo = gameObject;
			selfTrans = transform;
			barrelGo = barrelSpriteRenderer.gameObject;
			barrelTrans = barrelSpriteRenderer.transform;
			fuseBurnGo = fuseBurnSpriteRenderer.gameObject;
		}

		public void SetSortOrders(int baseSortOrder, int backSortOrder, int frontSortOrder, int barrelSortOrder,
			int fuseSortOrder, int barrelFireSortOrder, int fuseBurnSortOrder)
		{
			baseSpriteRenderer.sortingOrder = baseSortOrder;
			backSpriteRenderer.sortingOrder = backSortOrder;
			frontSpriteRenderer.sortingOrder = frontSortOrder;
			barrelSpriteRenderer.sortingOrder = barrelSortOrder;
			fuseSpriteRenderer.sortingOrder = fuseSortOrder;
			barrelFireSpriteRenderer.sortingOrder = barrelFireSortOrder;
			fuseBurnSpriteRenderer.sortingOrder = fuseBurnSortOrder;
		}

		public void PlayAnimator(AnimatorType type, string stateName)
		{
			switch (type)
			{
				// 炮管 开炮动画 扔出炮弹
				case AnimatorType.Barrel:
					// OnDisable switches the barrel animator off, so it is switched back on before
					// each shot.
					barrelAnimator.enabled = true;
					barrelAnimator.Play(stateName, 0, 0f);

					// 加载炮弹
					var persistSpriteTemplate =
						IW_Creator.Instance()
							.GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI,
								IroncladWar_GlobalConfig.ResourceKey.UI_U2DSpriteRenderer);
					// The ball is spawned under the mortar's grandparent, outside the barrel's
					// hierarchy, so the barrel animation does not move it in flight.
					var ball = Utility.Spawn(IW_GameConstants._uiPersistPoolName, persistSpriteTemplate,
						transform.parent.parent);

					var ballSprite = IW_Creator.Instance()
						.GlobalConfig.GetResourceSetValue<Sprite>(IroncladWar_GlobalConfig.ResourcePath.UI,
							IroncladWar_GlobalConfig.ResourceKey.UI_Battlefield_CannonBall);
					var ballSpriteRenderer = ball.GetComponent<SpriteRenderer>();
					var ballColor = ballSpriteRenderer.color;
					// Alpha is set to 1 whatever the pooled instance last held.
					ballColor.a = 1;
					ballSpriteRenderer.color = ballColor;
					ballSpriteRenderer.sprite = ballSprite;
					// Copying the barrel renderer's layer and order makes the ball draw at the
					// barrel's depth.
					ballSpriteRenderer.sortingLayerName = barrelAnimator.GetComponent<SpriteRenderer>().sortingLayerName;
					ballSpriteRenderer.sortingOrder = barrelAnimator.GetComponent<SpriteRenderer>().sortingOrder;
					ball.position = barrelAnimator.transform.Find("BallPivot").position;

					// A right-team mortar fires at the left ball marker and any other team at the
					// right one. Only the x coordinate of the marker is used.
					var targetPos = OwnTeam.Value == TeamChoice.RightTeam
						? IW_Creator.Instance().BattlefieldWidget.LeftBall.localPosition.x
						: IW_Creator.Instance().BattlefieldWidget.RightBall.localPosition.x;
					// The rise is a quarter of the horizontal distance: a 400 unit gap gives
					// vDistHalf 200 and a 100 unit rise.
					var hDist = Mathf.Abs(targetPos - ball.localPosition.x);
					var vDistHalf = hDist / 2;
					var vDistQuater = vDistHalf / 2;

					// X moves over 0.45 s, while Y rises for 0.25 s and then falls for 0.2 s, so
					// both axes finish together.
					LeanTween.moveLocalX(ball.gameObject, targetPos, 0.45f).setEase(LeanTweenType.easeInOutQuad);
					LeanTween.moveLocalY(ball.gameObject, ball.localPosition.y + vDistQuater, 0.25f)
						.setEase(LeanTweenType.easeInOutQuad)
						.onComplete = () =>
					{
						// The fall targets the BallPivot's world y read at this moment, working in
						// world space, unlike the local-space rise.
						LeanTween.moveY(ball.gameObject,
								barrelAnimator.transform.Find("BallPivot").position.y,
								0.2f)
							.setEase(LeanTweenType.easeInOutQuad)
							.onComplete = () =>
						{
							// Once it lands, the ball goes back to the persistent UI pool it was
							// spawned from.
							Utility.Despawn(IW_GameConstants._uiPersistPoolName, ball);
						};
					};

					break;

				// 引线 出现动画
				case AnimatorType.Fuse:
					fuseAnimator.Play(stateName, 0, 0f);
					break;

				// 引线 燃烧动画
				case AnimatorType.FuseBurn:
					fuseBurnAnimator.Play(stateName, 0, 0f);
					break;
			}
		}

		/// <summary>
		/// Resets the barrel rotation and turns off its animator, so a re-enabled mortar shows the
		/// barrel still until the next shot.
		/// </summary>
		private void OnDisable()
		{
			barrelTrans.localRotation = new Quaternion(0, 0, 0, 0);
			barrelAnimator.enabled = false;
		}
	}
}
