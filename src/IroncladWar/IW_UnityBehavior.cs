namespace IroncladWar
{
    using Impeller;
    using UnityEngine;

    /// <summary>
    /// Startup component; Start sets up globals that need Unity objects, and Update drives music
    /// and the app every frame.
    /// </summary>
    public sealed class IW_UnityBehavior : MonoBehaviour
    {
        [SerializeField]
        AudioSource _soundEffectSource;

        [SerializeField]
        AudioSource _backgroundSource;

        [SerializeField]
        AudioSource _musicSource;

        IW_ImpellerApp app;

        /// <summary>
        /// Called when this object is first initialized.
        /// </summary>
        void Start()
        {
            // Initialize all of our non-Unity (but non-Unity-dependent) global fields.
            // Here we should initialize all global fields that need Unity to function; the rest
            // are in a static constructor.
            Global.Platform = new IW_UnityPlatform();
            // These globals must be set before the platform's volume properties are used, since
            // those read them directly.
            IW_GameGlobal.SoundEffectSource = this._soundEffectSource;
            IW_GameGlobal.MusicSource = this._musicSource;
            IW_GameGlobal.Settings = IW_GameSettings.Load();

            // Initialize sound and music.
            // We set the intial volume before we initialize normal sounds because we don't want to
            // immediately overwrite the player's settings with our default ones.
            IW_GameGlobal.SoundController = new IW_SoundController(this._backgroundSource);
            // The sound controller's loops follow the saved music volume, as VolumeOn sets it.
            IW_GameGlobal.SoundController.Volumn = IW_GameGlobal.Settings.MusicVolume;

            // Created last so the title state can rely on the platform, sources and settings
            // above.
            app = new IW_ImpellerApp(new IW_TitleState());
        }

        /// <summary>
        /// Called when Unity is ready to render and update this object.
        /// </summary>
        void Update()
        {
            // The lines below were a late-addition (6-29-2013) to alter the behavior of the game's
            // background music. Before, we would subscribe to events to play the appropriate track
            // and stop the previous track. Now we set a variable at event "perform time", and then,
            // here we start songs. This prevents a strange overlapping if two game event music
            // commands are back-to-back.
            IW_GameGlobal.MusicController.Update();

            // Write: This line controls the smooth transition between track volumes.
            IW_GameGlobal.MusicPlayer.Update(Time.deltaTime);

            // The app updates after the music so it sees this frame's music state.
            this.app.OnUpdate(Time.deltaTime);
        }
    }
}
