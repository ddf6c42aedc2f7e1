/*
 * Tracks party chat for the battlefield: each pull asks the party state for messages newer than
 * the highest ID seen so far, formats each one and advances that ID. The constructor pulls once in
 * history-only mode. Each Update pulls again, then scrolls the queued trackers down until the
 * front one sits at offset zero, fades those in place and drops any that have fully faded.
 */
using System;
using System.Collections.Generic;

namespace IroncladWar {
	public sealed class IW_BattlefieldChatWidget {
		readonly IW_PartyState partyState;
		readonly Action<string, ChatTarget> onSendMessage;
		ChatTarget currentChatTarget;
		readonly List<MessageTracker> activeMessageQueue = new List<MessageTracker>();
		bool eatNextCharacter = false;
		/// <summary>
		/// Starts at -1 so the first pull asks for every message after -1; afterwards it holds the
		/// highest ID received.
		/// </summary>
		int lastMessageReceived = -1;

		private static readonly float ScrollSpeed = 100f;
		private static readonly float MessageDuration = 5f;
		private static readonly float MessageFadePoint = 0.3f;
		private static readonly float BackgroundAlpha = 0.7f;

		private static readonly int MessageHistoryLength = 8;

		public IW_BattlefieldChatWidget(IW_PartyState partyState, Action<string, ChatTarget> onSendMessage, ChatTarget defaultChatTarget) {
			this.partyState = partyState;
			this.onSendMessage = onSendMessage;

			this.currentChatTarget = defaultChatTarget;

			// History-only mode records the messages already present as received, so the first
			// Update does not treat them as new.
			this.PullNewMessages(onlyAddToHistory: true);
		}
		
		void ReceiveMessage(IW_PartyState.Message message, bool onlyAddToHistory) {
			string messageText;
			if(message.Player.HasValue)
				messageText = string.Format(L._("{0} ({1}): {2}"), message.Player.Value, message.Target == ChatTarget.All ? L._("ALL") : L._("TEAM"), message.Text);
			else
				messageText = message.Text;
			if(!onlyAddToHistory) {
				float offset = this.activeMessageQueue.Count == 0 ? 0f : this.activeMessageQueue[0].Offset;
			}
		}

		void PullNewMessages(bool onlyAddToHistory) {
			foreach(IW_PartyState.Message message in this.partyState.GetMessagesSince(this.lastMessageReceived)) {
				ReceiveMessage(message, onlyAddToHistory);
				// Math.Max keeps the highest ID even if messages come back out of ID order.
				this.lastMessageReceived = Math.Max(this.lastMessageReceived, message.ID);
			}
		}

		public void DisplayProgressMessage(string message) {
			float offset = this.activeMessageQueue.Count == 0 ? 0f : this.activeMessageQueue[0].Offset;
		}

		public void Update(float seconds) {
			this.PullNewMessages(onlyAddToHistory: false);

			if(this.activeMessageQueue.Count > 0 && this.activeMessageQueue[0].Offset < 0f) {
				// The shift is clamped so the front offset lands exactly on 0; e.g. Offset -30 and
				// 0.5 s gives min(50, 30) = 30.
				float offsetShift = Math.Min(seconds * ScrollSpeed, -this.activeMessageQueue[0].Offset);
				foreach(MessageTracker message in this.activeMessageQueue) {
					message.Offset += offsetShift;
				}
			}

			foreach(MessageTracker message in this.activeMessageQueue) {
				// Only trackers at or below offset 0 fade; alpha falls by 1 over MessageDuration,
				// e.g. 0.1 s lowers it by 0.02.
				if(message.Offset >= 0f)
					message.Alpha -= seconds / MessageDuration;
			}
			this.activeMessageQueue.RemoveAll(message => message.Alpha <= 0f);
		}

		private class MessageTracker {
			public float Offset; // ugh it's a field, sorry <.<
			public float Alpha; // gosh okay i'll stop
		}
	}
}
