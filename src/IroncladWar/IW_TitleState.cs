/*
 * Title-screen program state. On the first Update it initializes the start menu widget, passing
 * itself in, and after that it returns Continue on every call. Once OnPlay stores a command, each
 * later Update returns that same transition into an offline lobby.
 */
using Impeller;

namespace IroncladWar
{
	public sealed class IW_TitleState : IProgramState
	{
		private bool _mainMenuInited;
		private Maybe<ProgramStateCommand> pendingCommand = Maybe<ProgramStateCommand>.Nothing;

		#region IProgramState Members

		void IProgramState.BuildScene()
		{

		}

		ProgramStateCommand IProgramState.Update(double elapsedSeconds)
		{
			if (!_mainMenuInited)
			{
				_mainMenuInited = true;
				IW_Creator.Instance().StartMenuWidget.Init(this);
			}

			if (pendingCommand.HasValue)
			{
				return pendingCommand.Value;
			}
			return ProgramStateCommand.Continue();
		}

		#endregion

		public void OnPlay()
		{
			// The lobby is driven by a local server proxy for the current player rather than a
			// network connection.
			IW_IServerProxy serverProxy = new IW_OfflineServerProxy(new IW_LobbyChannelHandler(SteamID.CurrentPlayer));
			IProgramState targetMode = new IW_LobbyMode(serverProxy,new IW_PartyState(serverProxy),true, Maybe<IW_CardUnlockReport>.Nothing);
			pendingCommand = ProgramStateCommand.TransitionTo(targetMode);
		}
	}
}
