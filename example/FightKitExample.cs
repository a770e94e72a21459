using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using ZendaRa.StrategyGameKit;

/// <summary>
/// The fight kit's example: a player unit and an opponent unit, made from the unit prefab, drop
/// onto the ground a little apart, walk toward each other, stop within reach and attack. Each
/// unit's position, state, animation and playing clip are printed every half second and whenever
/// its state or animation changes.
/// </summary>
public static class FightKitExample
{
    /// <summary>The height of the ground's top; units stand on it.</summary>
    public const float GroundTop = 100f;

    private const float Seconds = 7f;
    private const int PrintEvery = 30;

    public static int Run(TextWriter output)
    {
        // The example makes an owned monster; keep it out of the player's saved progress.
        string prefsFile = null;
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")))
        {
            prefsFile = Path.Combine(Path.GetTempPath(), "fight-kit-example-" + Guid.NewGuid().ToString("N") + ".json");
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", prefsFile);
        }

        try
        {
            BuildStage();
            string playerId = StrategyGameData.Instance.characterDataConfig.AddCharacter("100");
            var units = new List<Character>
            {
                Spawn(CharacterType.Player, playerId, new Vector3(400f, GroundTop + 10f, 0f)),
                Spawn(CharacterType.Opponent, "1", new Vector3(880f, GroundTop + 10f, 0f))
            };
            units[0].moveDirection.horizontalDirection = Direction.Right;
            units[1].moveDirection.horizontalDirection = Direction.Left;

            var shown = new Dictionary<Character, string>();
            int frames = (int)Math.Round(Seconds / UnityPlayer.Player.FrameTime);
            for (int frame = 1; frame <= frames; frame++)
            {
                UnityPlayer.Player.Frame();
                foreach (Character unit in units)
                {
                    string what = unit.State + " " + unit.AnimationState.AsString() + " " + unit.AnimationBridge.SkeletonAnimation.AnimationName;
                    shown.TryGetValue(unit, out string before);
                    if (what != before || frame % PrintEvery == 0)
                    {
                        Vector3 at = unit.transform.position;
                        output.WriteLine(string.Format(CultureInfo.InvariantCulture,
                            "{0,5:0.00}s {1,-10} x={2,6:0.0} y={3,6:0.0} facing={4,2} state={5} animation={6} clip={7}",
                            Time.time, unit.name, at.x, at.y, unit.LastFacedDirection, unit.State,
                            unit.AnimationState.AsString(), unit.AnimationBridge.SkeletonAnimation.AnimationName));
                        shown[unit] = what;
                    }
                }
            }
        }
        finally
        {
            if (prefsFile != null)
            {
                File.Delete(prefsFile);
            }
        }

        return UnityPlayer.Player.Errors.Count == 0 ? 0 : 1;
    }

    /// <summary>The camera, whose view bounds the units, and the ground.</summary>
    public static void BuildStage()
    {
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraMove>();

        var ground = new GameObject("Ground");
        ground.layer = LayerMask.NameToLayer("Ground");
        ground.transform.position = new Vector3(Screen.width / 2f, GroundTop / 2f, 0f);
        ground.AddComponent<BoxCollider2D>().size = new Vector2(Screen.width, GroundTop);
    }

    /// <summary>A unit from the unit prefab, set up from the data of its side.</summary>
    public static Character Spawn(CharacterType type, string id, Vector3 position)
    {
        GameObject unit = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Units/Unit"));
        unit.transform.position = position;
        var character = unit.GetComponent<Character>();
        character.Initialize(type, id);
        return character;
    }
}
