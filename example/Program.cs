// Does the loader's and the game's part for the plug-in, and prints what the plug-in's code computed:
// dotnet run --project example -- [--coop] X,Y ...
using System;
using System.Globalization;
using System.Linq;
using Alexandria.DungeonAPI;
using BreachExpansion;
using UnityEngine;

public static class Program
{
    private static float breachLoadedAt;

    /// <summary>
    /// Loads the plug-in as BepInEx does, starts the game manager, loads the Breach and spawns the
    /// players in the Breach, off the annex entrance.
    /// </summary>
    public static void Start(bool coop)
    {
        new GameObject("BepInEx_Manager").AddComponent<Module>();
        Engine.Step();
        new GameObject("GameManager").AddComponent<GameManager>();
        Engine.Step();
        breachLoadedAt = Time.time;
        GameManager.Instance.LoadBreach();
        Engine.Step();
        GameManager.Instance.SpawnPlayer(new Vector2(60, 15));
        if (coop)
        {
            GameManager.Instance.SpawnPlayer(new Vector2(61, 15));
        }
        Engine.Step();
    }

    public static void Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Start(args.Contains("--coop"));
        foreach (GameObject placed in BreachUtility.Placed)
        {
            var room = placed.transform.position.GetAbsoluteRoom();
            Console.WriteLine($"{placed.name} placed at {Point(placed.transform.position)} in {room.Name} of {room.Size.x} by {room.Size.y}");
        }
        foreach (string arg in args.Where(a => a != "--coop"))
        {
            float[] xy = arg.Split(',').Select(float.Parse).ToArray();
            GameManager.Instance.AllPlayers[0].transform.position = new Vector2(xy[0], xy[1]);
            Engine.Run(5f);
            Console.WriteLine($"after moving player 1 to {arg} and 5 s:");
            foreach (PlayerController player in GameManager.Instance.AllPlayers)
            {
                Vector3 at = player.transform.position;
                Console.WriteLine($"  {player.gameObject.name} at {Point(at)} in {at.GetAbsoluteRoom()?.Name ?? "no room"}, sprite {(player.m_renderer.enabled ? "shown" : "hidden")}, input {(player.IsInputOverridden ? "overridden" : "free")}");
            }
            Transform ring = BreachUtility.Placed.Last().transform.Find("Exterior").Find("ExteriorSmoke");
            Console.WriteLine($"  smoke ring turned to {ring.rotation.eulerAngles.z:0.00} degrees, {Time.time - breachLoadedAt:0.00} s after the Breach loaded");
        }
    }

    private static string Point(Vector3 at) => $"{at.x:0.00},{at.y:0.00}";
}
