// Stand-in for the game's own assembly, with its tk2d sprites and Dungeonator rooms; the game is not
// rebuilt. It holds what the plug-in calls, plus the game's part of the start: the game manager, the
// Breach (its own room, then what BreachUtility places), the players, and trigger overlaps. Bodies
// do not move by themselves and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Dungeonator;
using UnityEngine;

public class BraveBehaviour : MonoBehaviour
{
    private SpeculativeRigidbody m_specRigidbody;

    public SpeculativeRigidbody specRigidbody
    {
        get => m_specRigidbody ?? GetComponent<SpeculativeRigidbody>();
        set => m_specRigidbody = value;
    }

    public tk2dBaseSprite sprite => GetComponent<tk2dBaseSprite>();
    public tk2dSpriteAnimator spriteAnimator => GetComponent<tk2dSpriteAnimator>();
    public HealthHaver healthHaver => GetComponent<HealthHaver>();
}

public static class BraveTime
{
    public static float DeltaTime => Time.deltaTime;
}

public record struct IntVector2(int x, int y);

public class tk2dBaseSprite : MonoBehaviour
{
    public tk2dSpriteCollectionData Collection;
    public int spriteId;
    public float HeightOffGround;
    public bool IsPerpendicular;
    public bool usesOverrideMaterial;
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSpriteDefinition
{
    public string name;
    public int width, height;
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public readonly List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();
    public Material material;

    public int GetSpriteIdByName(string name) => spriteDefinitions.FindIndex(d => d.name == name);
}

public class tk2dSpriteAnimationClip
{
    public string name;
    public int frames, fps;
    public bool loop;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
    public readonly List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();

    public int GetClipIdByName(string name) => clips.FindIndex(c => c.name == name);
}

/// <summary>
/// A clip plays for its frames over its frames a second; a looping one until another is played.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
    public tk2dSpriteAnimation Library;
    public int defaultClipId;
    public bool playAutomatically;
    private tk2dSpriteAnimationClip m_clip;
    private float m_startTime;

    public int DefaultClipId
    {
        get => defaultClipId;
        set => defaultClipId = value;
    }

    private void Start()
    {
        if (playAutomatically)
        {
            Play(Library.clips[defaultClipId].name);
        }
    }

    public void Play(string name)
    {
        m_clip = Library.clips[Library.GetClipIdByName(name)];
        m_startTime = Time.time;
    }

    public bool IsPlaying(string name)
    {
        return m_clip?.name == name && (m_clip.loop || Time.time < m_startTime + (float)m_clip.frames / m_clip.fps);
    }
}

public enum CollisionLayer { HighObstacle, Pickup, LowObstacle, BulletBlocker }

public class CollisionData { }

public class PixelCollider
{
    public enum PixelColliderGeneration { SpriteBounds, Manual }

    public PixelColliderGeneration ColliderGenerationMode;
    public CollisionLayer CollisionLayer;
    public int ManualWidth, ManualHeight, ManualOffsetX, ManualOffsetY;
    public bool IsTrigger;
}

public class SpeculativeRigidbody : BraveBehaviour
{
    public bool CollideWithTileMap, CollideWithOthers, ForceAlwaysUpdate, CanPush, CanBePushed, CanCarry, CanBeCarried;
    public bool PreventPiercing, SkipEmptyColliders, RecheckTriggers, UpdateCollidersOnRotation, UpdateCollidersOnScale;
    public float PushSpeedModifier;
    public Vector2 Velocity, MaxVelocity;
    public List<PixelCollider> PixelColliders = new List<PixelCollider>();
    public Action<SpeculativeRigidbody, SpeculativeRigidbody, CollisionData> OnEnterTrigger;

    /// <summary>
    /// Whether one of this body's triggers overlaps one of the other body's solid colliders.
    /// </summary>
    internal bool TriggerTouches(SpeculativeRigidbody other)
    {
        return PixelColliders.Any(t => t.IsTrigger && other.PixelColliders.Any(o => !o.IsTrigger && Overlap(Box(t), other.Box(o))));
    }

    /// <summary>
    /// The collider's box in world units: a manual box is given in pixels, 16 to a unit, from the
    /// body's position; the default one takes the sprite's bounds.
    /// </summary>
    private (float x0, float y0, float x1, float y1) Box(PixelCollider c)
    {
        Vector3 at = transform.position;
        if (c.ColliderGenerationMode == PixelCollider.PixelColliderGeneration.Manual)
        {
            return (at.x + c.ManualOffsetX / 16f, at.y + c.ManualOffsetY / 16f, at.x + (c.ManualOffsetX + c.ManualWidth) / 16f, at.y + (c.ManualOffsetY + c.ManualHeight) / 16f);
        }
        tk2dSpriteDefinition d = sprite.Collection.spriteDefinitions[sprite.spriteId];
        return (at.x, at.y, at.x + d.width / 16f, at.y + d.height / 16f);
    }

    private static bool Overlap((float x0, float y0, float x1, float y1) a, (float x0, float y0, float x1, float y1) b)
    {
        return a.x0 < b.x1 && b.x0 < a.x1 && a.y0 < b.y1 && b.y0 < a.y1;
    }
}

/// <summary>
/// Raises OnEnterTrigger on a trigger's body once when a body that collides with others starts to
/// overlap it.
/// </summary>
public class PhysicsEngine : MonoBehaviour
{
    private HashSet<(SpeculativeRigidbody trigger, SpeculativeRigidbody other)> m_overlaps = new HashSet<(SpeculativeRigidbody, SpeculativeRigidbody)>();

    private void Update()
    {
        SpeculativeRigidbody[] bodies = FindObjectsOfType<SpeculativeRigidbody>();
        var overlaps = bodies.SelectMany(t => bodies.Where(o => o != t && o.CollideWithOthers && t.TriggerTouches(o)).Select(o => (t, o))).ToHashSet();
        foreach (var (trigger, other) in overlaps.Except(m_overlaps).ToList())
        {
            trigger.OnEnterTrigger?.Invoke(other, trigger, null);
        }
        m_overlaps = overlaps;
    }
}

public class MovingPlatform : BraveBehaviour
{
    public bool StaticForPitfall, isPassable;
}

public class HealthHaver : BraveBehaviour
{
    public float currentHealth = 3;

    public bool IsAlive => currentHealth > 0;
}

public class AIActor : BraveBehaviour { }

public class PlayerController : BraveBehaviour
{
    public bool IsDodgeRolling, UseArmorlessAnim;
    private readonly HashSet<string> m_inputOverrides = new HashSet<string>();

    public Renderer m_renderer => renderer;
    public bool IsInputOverridden => m_inputOverrides.Count > 0;

    public void SetInputOverride(string reason) => m_inputOverrides.Add(reason);
    public void ClearInputOverride(string reason) => m_inputOverrides.Remove(reason);

    /// <summary>
    /// Puts the player at the point; the two flags change nothing here.
    /// </summary>
    public void WarpToPoint(Vector2 point, bool flag1, bool flag2) => transform.position = point;

    public void ReuniteWithOtherPlayer(PlayerController other, bool flag) => WarpToPoint(other.transform.position, false, false);
}

public class CameraController
{
    public Vector2 position;

    public void ForceToPlayerPosition(PlayerController player, Vector3 previousPosition) => position = player.transform.position;
}

/// <summary>
/// Hosts coroutines that outlive the objects that start them, and fades the screen.
/// </summary>
public class Pixelator : MonoBehaviour
{
    public static Pixelator Instance { get; internal set; }
    public bool IsBlack { get; private set; }

    public void FadeToBlack(float duration, bool reverse, float delay) => IsBlack = !reverse;
}

public class GameManager : MonoBehaviour
{
    public enum GameType { SINGLE_PLAYER, COOP_2_PLAYER }

    public static GameManager Instance { get; private set; }
    public static event Action<GameManager> BreachLoaded;
    public GameType CurrentGameType;
    public readonly CameraController MainCameraController = new CameraController();
    public readonly List<PlayerController> AllPlayers = new List<PlayerController>();
    public readonly List<RoomHandler> Rooms = new List<RoomHandler>();

    private void Start()
    {
        Instance = this;
        gameObject.AddComponent<PhysicsEngine>();
        Pixelator.Instance = new GameObject("Pixelator").AddComponent<Pixelator>();
        ETGModMainBehaviour.GameManagerStarted(this);
    }

    /// <summary>
    /// The Breach's own room comes first; then what is registered for it is placed.
    /// </summary>
    public void LoadBreach()
    {
        Rooms.Add(new RoomHandler("Breach", Vector2.zero, new IntVector2(90, 50)));
        BreachLoaded?.Invoke(this);
    }

    /// <summary>
    /// A player is a body with a box of 6 by 6 pixels about its position, a sprite, health and the
    /// pitfall clips. A second player makes the game co-op.
    /// </summary>
    public PlayerController SpawnPlayer(Vector2 at)
    {
        var player = new GameObject("Player " + (AllPlayers.Count + 1));
        player.AddComponent<tk2dSprite>();
        player.AddComponent<MeshRenderer>();
        player.AddComponent<HealthHaver>();
        var body = player.AddComponent<SpeculativeRigidbody>();
        body.CollideWithTileMap = body.CollideWithOthers = true;
        body.PixelColliders.Add(new PixelCollider { ColliderGenerationMode = PixelCollider.PixelColliderGeneration.Manual, ManualWidth = 6, ManualHeight = 6, ManualOffsetX = -3, ManualOffsetY = -3 });
        var clips = new GameObject("Player Animation").AddComponent<tk2dSpriteAnimation>();
        foreach (string clip in new[] { "pitfall", "pitfall_down", "pitfall_armorless", "pitfall_down_armorless", "pitfall_return", "pitfall_return_armorless" })
        {
            clips.clips.Add(new tk2dSpriteAnimationClip { name = clip, frames = 6, fps = 12 });
        }
        player.AddComponent<tk2dSpriteAnimator>().Library = clips;
        var controller = player.AddComponent<PlayerController>();
        controller.transform.position = at;
        AllPlayers.Add(controller);
        CurrentGameType = AllPlayers.Count > 1 ? GameType.COOP_2_PLAYER : GameType.SINGLE_PLAYER;
        return controller;
    }

    public PlayerController GetOtherPlayer(PlayerController player) => AllPlayers.FirstOrDefault(p => p != player);
}

public static class SpriteOutlineManager
{
    public static readonly HashSet<tk2dBaseSprite> HiddenOutlines = new HashSet<tk2dBaseSprite>();

    public static void ToggleOutlineRenderers(tk2dBaseSprite sprite, bool visible)
    {
        if (visible)
        {
            HiddenOutlines.Remove(sprite);
        }
        else
        {
            HiddenOutlines.Add(sprite);
        }
    }
}

public static class ShaderCache
{
    private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

    public static Shader Acquire(string name)
    {
        if (!shaders.TryGetValue(name, out Shader shader))
        {
            shaders[name] = shader = new Shader { name = name };
        }
        return shader;
    }
}

public static class EnemyDatabase
{
    private static readonly Dictionary<string, AIActor> enemies = new Dictionary<string, AIActor>();

    /// <summary>
    /// An enemy is an inactive template with a sprite whose material is its own.
    /// </summary>
    public static AIActor GetOrLoadByName(string name)
    {
        if (!enemies.TryGetValue(name, out AIActor enemy))
        {
            var template = new GameObject(name);
            template.SetActive(false);
            template.AddComponent<tk2dSprite>();
            template.AddComponent<MeshRenderer>().material = new Material { name = name };
            enemies[name] = enemy = template.AddComponent<AIActor>();
        }
        return enemy;
    }
}

public static class Vector3Extensions
{
    /// <summary>
    /// The room whose area holds the point, or null.
    /// </summary>
    public static RoomHandler GetAbsoluteRoom(this Vector3 point)
    {
        return GameManager.Instance.Rooms.FirstOrDefault(r => point.x >= r.Position.x && point.x < r.Position.x + r.Size.x && point.y >= r.Position.y && point.y < r.Position.y + r.Size.y);
    }
}

namespace Dungeonator
{
    /// <summary>
    /// A room's area runs from its position over its size in units.
    /// </summary>
    public record RoomHandler(string Name, Vector2 Position, IntVector2 Size);
}
