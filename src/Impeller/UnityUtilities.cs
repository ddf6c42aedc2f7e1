/*
 * Small extension and helper methods bridging Unity types, lobby tile flags and file paths.
 */
using UnityEngine;
using System.IO;
using IroncladWar;

namespace Impeller
{
    public static class UnityUtilities
    {
        public static Impeller.Vector2 ToImpeller(this UnityEngine.Vector2 vec)
        {
            return new Vector2(vec.x, vec.y);
        }

        public static bool HasFlag(this IroncladWar_LobbyWidget.MissionTileState value, IroncladWar_LobbyWidget.MissionTileState flag)
        {
            // True only when every bit of flag is set in value; a zero flag always matches.
            return (value & flag) == flag;
        }

        public static string CombinePaths(params string[] paths)
        {
            // One path is returned unchanged; later segments are joined left to right.
            if (paths.Length == 0)
                return string.Empty;

            var path = paths[0];
            for(int i = 1; i < paths.Length; i++)
                path = Path.Combine(path, paths[i]);

            return path;
        }
    }
}
