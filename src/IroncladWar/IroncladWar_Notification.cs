/*
 * Shows one floating battle notification. Init spawns a message object from the UI pool, fills the
 * label and icon pair chosen by the animation type, and places it below a pivot. Update then
 * drives a three-state machine: it rolls and fades in on the first frame, holds, then rolls up and
 * fades out, and finally returns both objects to their pools. Pending notifications hold until
 * Leave is called from outside; the other types leave by themselves after HoldTime.
 */
using UnityEngine;
using System.Xml.Serialization;
using Impeller;
using Vector3 = UnityEngine.Vector3;

namespace IroncladWar
{
	public class IroncladWar_Notification : MonoBehaviour
	{
		/// <summary>
		/// Roll-in and roll-out each last 0.25 s; the pivot moves from 20 units below its rest
		/// point to 0, then on to 20 above.
		/// </summary>
		const float RollUpTime = 0.25f;
		const float RollUpDistance = 20f;
		
		[HideInInspector]
		public NotificationAnimationType Type = NotificationAnimationType.Played;
		
		enum NotificationState
		{
			ComingIn,
			Idle,
			GoingOut,	
		}
		
		/// <summary>
		/// Seconds spent in the current state; reset when the message starts rolling in and when
		/// Leave is called.
		/// </summary>
		float runTime = 0f;
		
		/// <summary>
		/// How long the notification stays up before leaving by itself: 2 s for Pending and Played,
		/// 0.75 s for Go and Stop; Pending ignores it.
		/// </summary>
		float HoldTime = 2f;
		
		NotificationState state = NotificationState.ComingIn;
		
		public GameObject virtualPivot;
		
		Transform virtualPivotTrans;
		IroncladWar_MarcherMessage msg;
		Transform msgTrans;
		
		[HideInInspector]
		public float msgHeight;
		
		/// <summary>
		/// Set once the roll-out has started; Update then only keeps the message following the
		/// pivot.
		/// </summary>
		public bool IsDone { get; private set; }

		/// <summary>
		/// Init can be called again on a reused instance: state, runTime and IsDone are reset and a
		/// fresh message is spawned.
		/// </summary>
		public void Init(string strMsg, NotificationAnimationType type, RelativeOwnership ownership)
		{
			Type = type;
			IsDone = false;
			
			runTime = 0f;
			state = NotificationState.ComingIn;
			
			var msgRes = IW_Creator.Instance().GlobalConfig.GetResourceSetValue<Transform>(IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_MarcherMessage);
					
			var msgClone = Utility.Spawn(IW_GameConstants._uiTmpPoolName, msgRes, IW_Creator.Instance().PlayerUIWidget.transform);
			msg = msgClone.GetComponent<IroncladWar_MarcherMessage>();

			msg.msg.gameObject.SetActive(false);
			msg.msg2.gameObject.SetActive(false);
			
			UILabel label;
			
			// Pending and Played use the first label-and-icon pair and Go and Stop the second.
			// Only the chosen label is activated, which makes MarcherMessage.AlphaTween fade that
			// pair.
			if (type == NotificationAnimationType.Pending || type == NotificationAnimationType.Played)
			{
				label = msg.msg;
			}
			else
			{
				label = msg.msg2;
			}
			
			
			label.gameObject.SetActive(true);
			
			
			label.text = strMsg;
			label.color = ownership == RelativeOwnership.Owned ? IW_Creator.Instance().GlobalConfig.ownedLabel : IW_Creator.Instance().GlobalConfig.otherLabel;
			label.alpha = 0f;

			
			msg.icon.gameObject.SetActive(false);
			msg.icon2.gameObject.SetActive(false);
			
			msg.icon.alpha = 0f;
			msg.icon2.alpha = 0f;
			
			switch (type)
			{
			case NotificationAnimationType.Pending:
			{
				msg.icon.gameObject.SetActive(true);
				msg.icon.spriteName = "UI_Battlefield_PendingCardIcon";	
				HoldTime = 2f;
				break;
			}
			case NotificationAnimationType.Played:
			{
				msg.icon.gameObject.SetActive(true);
				msg.icon.spriteName = "UI_Battlefield_TacticPlayedIcon";	
				HoldTime = 2f;
				break;
			}
			case NotificationAnimationType.Go:
			{
				msg.icon2.gameObject.SetActive(true);
				msg.icon2.spriteName = ownership == RelativeOwnership.Enemy ? "UI_GoOther" : "UI_Go";
				// An enemy's Go icon is mirrored horizontally with an x scale of -1.
				msg.icon2.transform.localScale = new Vector3(ownership == RelativeOwnership.Enemy ? -1 : 1, 1, 1);
				HoldTime = 0.75f;
				break;
			}
			case NotificationAnimationType.Stop:
			{
				msg.icon2.gameObject.SetActive(true);
				msg.icon2.spriteName = ownership == RelativeOwnership.Enemy ? "UI_StopOther" : "UI_Stop";	
				msg.icon2.transform.localScale = Vector3.one;
				HoldTime = 0.75f;
				break;
			}
			}
			
			
			msgTrans = msg.transform;
			// Starts the pivot RollUpDistance below its rest point and snaps the message onto it,
			// so the first frame shows it at the start of the roll-in.
			virtualPivot.transform.localPosition = new Vector3(0, -RollUpDistance, 0);
			msgTrans.position = virtualPivot.transform.position;
			
			virtualPivotTrans = virtualPivot.transform;
			
			msgHeight = msg.icon.CalculateBounds().size.y;
		}
		
		void Update()
		{
			// The spawned message is not a child of the pivot, so it is moved onto the pivot's
			// world position every frame, including after IsDone while it rolls out.
			msgTrans.position = virtualPivot.transform.position;
			
			if (IsDone)
				return;
			
			runTime += Time.deltaTime;
			
			switch (state)
			{
			// Runs for exactly one frame: the roll-in tweens start here and the hold time is
			// counted from now.
			case NotificationState.ComingIn:
				state = NotificationState.Idle;
				runTime = 0f;
				
				virtualPivot.transform.localPosition = new Vector3(0, -RollUpDistance, 0);
				
				LeanTween.moveLocalY(virtualPivot, 0, RollUpTime).setEase(LeanTweenType.easeInQuad);
				msg.AlphaTween(0f, 1f, RollUpTime);
				
				break;
			case NotificationState.Idle:
				// For example, a Go notification starts leaving 0.75 s after its roll-in began,
				// while a Pending one stays until Leave is called.
				if (Type != NotificationAnimationType.Pending && runTime >= HoldTime)
					Leave();
				break;
			case NotificationState.GoingOut:
				// Setting IsDone right after starting these tweens means they are started only
				// once; Despawn runs when the rise finishes.
				LeanTween.moveLocalY(virtualPivot, RollUpDistance, RollUpTime).setEase(LeanTweenType.easeOutQuad).onComplete = () => {
					Despawn();		
				};
				msg.AlphaTween(1f, 0f, RollUpTime);
				
				IsDone = true;
				
				
				break;
			}
		}
		
		public void Leave()
		{
			state = NotificationState.GoingOut;
			runTime = 0f;
		}
		
		/// <summary>
		/// Returns the spawned message to the UI pool and this notification to its own pool.
		/// </summary>
		public void Despawn()
		{
			Utility.Despawn(IW_GameConstants._uiTmpPoolName, msg.transform);
			Utility.Despawn(IW_GameConstants._marcherPoolName, this.transform);
		}
	}
}
