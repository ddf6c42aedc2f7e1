/*
 * Each track loads once through Global.Platform when the class is first used, so the platform must
 * be ready before then.
 */
using Impeller;

public static class Music
{
	public static readonly IMusicHandle InterludeTie= Global.Platform.LoadMusic("Music/InterludeTie.ogg");
	public static readonly IMusicHandle InterludeWin = Global.Platform.LoadMusic("Music/InterludeWin.ogg");
	public static readonly IMusicHandle Title        = Global.Platform.LoadMusic("Music/Title.ogg");
	public static readonly IMusicHandle Workshop     = Global.Platform.LoadMusic("Music/Workshop.ogg");
}
