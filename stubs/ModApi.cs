// Stand-in for the game's mod API: waiting for the game manager and a plug-in's folder.
using System;
using System.IO;
using BepInEx;

public static class ETGModMainBehaviour
{
    private static Action<GameManager> waiting;

    /// <summary>
    /// Runs the callback at once if the game manager has started, else when it starts.
    /// </summary>
    public static void WaitForGameManagerStart(Action<GameManager> callback)
    {
        if (GameManager.Instance)
        {
            callback(GameManager.Instance);
        }
        else
        {
            waiting += callback;
        }
    }

    internal static void GameManagerStarted(GameManager manager)
    {
        Action<GameManager> callbacks = waiting;
        waiting = null;
        callbacks?.Invoke(manager);
    }
}

public static class ETGMod
{
    public static string FolderPath(BaseUnityPlugin plugin) => Path.GetDirectoryName(plugin.GetType().Assembly.Location);
}
