/*
 * Drives the plug-in end to end through the stub player loop. Each test resets the engine and the
 * plug-in's static lists, starts a game through Program.Start, moves players or bodies by setting
 * their transforms, and advances time with Engine.Run. It then checks positions, fade state, input
 * overrides, renderers and animation clips. Engine.Run(s) steps round(s × 60) frames, so each run
 * length decides which phase of a warp or fall the checks land in.
 */
using Alexandria.DungeonAPI;
using BreachExpansion;
using Dungeonator;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a fresh game the way the example does: the entrance at 65.19,17.63, the room at
/// 100,0, player 1 at 60,15 and player 2 at 61,15.
/// </summary>
public class AnnexTests
{
    /// <summary>
    /// This point lies just above the entrance's position of 65.1909,17.625, and placing a player
    /// here is what starts a warp in these tests.
    /// </summary>
    private static readonly Vector2 OnEntrance = new Vector2(65.2f, 18.5f);

    private static void StartFresh(bool coop = false)
    {
        // The engine is reset first so that the old game's objects are marked destroyed and its
        // coroutines are dropped before the new game is built.
        Engine.Reset();
        BreachUtility.Objects.Clear();
        BreachUtility.Rooms.Clear();
        Program.Start(coop);
    }

    /// <summary>
    /// Index 1 is the room, and index 0 is the entrance, as the loading test shows.
    /// </summary>
    private static GameObject Room => BreachUtility.Placed[1];

    private static PlayerController Player(int index) => GameManager.Instance.AllPlayers[index];

    /// <summary>
    /// The stub's position is a plain sum of parent offsets, so a point in the room is the room's
    /// origin plus a local offset.
    /// </summary>
    private static Vector3 InRoom(float x, float y) => Room.transform.position + new Vector3(x, y);

    /// <summary>
    /// Only x and y are compared, to three decimal places, so small float drift from summing parent
    /// positions does not fail a check.
    /// </summary>
    private static void AssertAt(Vector3 expected, Component thing)
    {
        Assert.Equal(expected.x, thing.transform.position.x, 3);
        Assert.Equal(expected.y, thing.transform.position.y, 3);
    }

    [Fact]
    public void LoadingPlacesTheEntranceAndTheRoomWithWhatInitialiseAnnexBuilt()
    {
        StartFresh();
        GameObject entrance = BreachUtility.Placed[0];
        Assert.Equal(new Vector3(65.1909f, 17.625f), entrance.transform.position);
        Assert.Same(entrance, Module.currentWarper);
        RoomHandler room = Room.transform.position.GetAbsoluteRoom();
        Assert.Equal(("breachexpansion:eastwing", new IntVector2(80, 45)), (room.Name, room.Size));
        Assert.Same(room, AnnexController.currentRoom);
        Assert.Same(Room, AnnexController.lastLoaded.gameObject);

        Assert.Equal(new Vector3(7.1875f, 15.0625f), Room.transform.Find("warp_point").localPosition);
        Assert.True(Room.transform.Find("Out_Warper").GetComponent<AnnexWarper>().WarpOut);
        Assert.Equal(5, Room.transform.Find("Rigid Bodies").childCount);
        Assert.Equal(4, Room.transform.Find("Lights").childCount);
        Assert.True(Room.transform.Find("Hanging Bullats").GetComponent<tk2dSpriteAnimator>().IsPlaying("hangingbullat_idle"));
        Material water = Room.transform.Find("Exterior").Find("ExteriorWater").GetComponent<tk2dSprite>().renderer.material;
        Assert.Equal(new Color(0.7764706f, 0.5921569f, 1f), water.GetColor("_EmissiveColor"));
        Assert.Same(Module.expandedBreachSpriteCollection.material.mainTexture, water.mainTexture);
    }

    [Fact]
    public void TheEntranceWarpsThePlayerInAndTheExitWarpsItBack()
    {
        StartFresh();
        PlayerController player = Player(0);
        player.transform.position = OnEntrance;
        // 0.05 s is 3 frames. By then the fade has started but the player has not yet moved.
        Engine.Run(0.05f);
        Assert.True(Pixelator.Instance.IsBlack);
        AssertAt(OnEntrance, player);

        Engine.Run(1f);
        AssertAt(InRoom(7.1875f, 15.0625f), player);
        Assert.Equal(player.transform.position, (Vector3)GameManager.Instance.MainCameraController.position);
        Assert.False(Pixelator.Instance.IsBlack);
        Assert.False(player.IsInputOverridden);

        player.transform.position = InRoom(5.5f, 15f);
        Engine.Run(1f);
        // Leaving through the room's exit puts the player here, beside the entrance rather than on
        // it, so the warp does not start again.
        AssertAt(new Vector3(63.3784f, 19.125f), player);
        Assert.False(player.IsInputOverridden);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void InCoopALivingPartnerComesAlongAndADeadOneStays(bool partnerAlive)
    {
        StartFresh(coop: true);
        if (!partnerAlive)
        {
            Player(1).healthHaver.currentHealth = 0;
        }
        Player(0).transform.position = OnEntrance;
        Engine.Run(1f);
        // A dead partner is left at player 2's starting point.
        AssertAt(partnerAlive ? InRoom(7.1875f, 15.0625f) : new Vector3(61, 15), Player(1));
    }

    [Fact]
    public void APartnerSteppingOnTheEntranceDuringAWarpDoesNotWarpThePairAgain()
    {
        StartFresh(coop: true);
        Player(0).transform.position = OnEntrance;
        Engine.Run(0.05f);
        Player(1).transform.position = OnEntrance;
        // 0.07 s rounds to 4 frames, so the partner reaches the entrance while the first warp is
        // still running.
        Engine.Run(0.07f);
        Player(0).transform.position = InRoom(20, 20);
        // Player 1 is moved after the warp. If a second warp had started, it would move the player
        // away from this spot before the run ends.
        Engine.Run(1f);
        AssertAt(InRoom(20, 20), Player(0));
    }

    [Fact]
    public void ABodyThatIsNoPlayerOnTheEntranceWarpsNobody()
    {
        StartFresh();
        var crate = new GameObject("Crate").AddComponent<SpeculativeRigidbody>();
        crate.CollideWithOthers = true;
        // The crate has an 8 by 8 collider that overlaps the entrance, which shows that overlap
        // alone does not start a warp.
        crate.PixelColliders.Add(new PixelCollider { ColliderGenerationMode = PixelCollider.PixelColliderGeneration.Manual, ManualWidth = 8, ManualHeight = 8 });
        crate.transform.position = OnEntrance;
        Engine.Run(1f);
        AssertAt(OnEntrance, crate);
        AssertAt(new Vector3(60, 15), Player(0));
        Assert.False(Pixelator.Instance.IsBlack);
    }

    [Fact]
    public void AFallHidesThePlayerForTwoSecondsThenPutsItBackAtTheWarpPoint()
    {
        StartFresh();
        PlayerController player = Player(0);
        // Placing the player at this spot starts a fall.
        player.transform.position = InRoom(30, 5);
        Engine.Run(1f);
        Assert.False(player.m_renderer.enabled);
        Assert.Contains(player.sprite, SpriteOutlineManager.HiddenOutlines);
        Assert.True(player.IsInputOverridden);
        Assert.False(player.specRigidbody.CollideWithOthers || player.specRigidbody.CollideWithTileMap);
        // At 2.6 s the player is still hidden and has not been moved. By 5 s it has been put back,
        // as the next checks show.
        Engine.Run(1.6f);
        Assert.False(player.m_renderer.enabled);
        AssertAt(InRoom(30, 5), player);

        Engine.Run(2.4f);
        AssertAt(InRoom(7.1875f, 15.0625f), player);
        Assert.True(player.m_renderer.enabled);
        Assert.DoesNotContain(player.sprite, SpriteOutlineManager.HiddenOutlines);
        Assert.False(player.IsInputOverridden);
        Assert.True(player.specRigidbody.CollideWithOthers && player.specRigidbody.CollideWithTileMap);
    }

    [Theory]
    [InlineData(false, false, "pitfall", "pitfall_return")]
    [InlineData(false, true, "pitfall_down", "pitfall_return")]
    [InlineData(true, false, "pitfall_armorless", "pitfall_return_armorless")]
    [InlineData(true, true, "pitfall_down_armorless", "pitfall_return_armorless")]
    public void TheFallPlaysTheClipsForArmourAndRolling(bool armorless, bool rolling, string fallClip, string returnClip)
    {
        StartFresh();
        PlayerController player = Player(0);
        player.UseArmorlessAnim = armorless;
        player.IsDodgeRolling = rolling;
        player.transform.position = InRoom(30, 5);
        // 0.4 s is 24 frames, early enough that the fall clip is still playing.
        Engine.Run(0.4f);
        Assert.True(player.spriteAnimator.IsPlaying(fallClip));
        Engine.Run(2.5f);
        Assert.True(player.spriteAnimator.IsPlaying(returnClip));
    }

    [Fact]
    public void ASecondPlayerTouchingTheForcerDuringAFallDoesNotFall()
    {
        StartFresh(coop: true);
        Player(0).transform.position = InRoom(30, 5);
        Engine.Run(0.5f);
        Player(1).transform.position = InRoom(40, 5);
        // Over 5 s in all, player 0's fall finishes. Player 1, which touched the forcer during it,
        // stays where it was put and keeps its input.
        Engine.Run(4.5f);
        AssertAt(InRoom(7.1875f, 15.0625f), Player(0));
        AssertAt(InRoom(40, 5), Player(1));
        Assert.False(Player(1).IsInputOverridden);
    }

    [Fact]
    public void TheSmokeRingTurnsTwoDegreesASecondOrRotPerFrameEachFixedStep()
    {
        StartFresh();
        Transform ring = Room.transform.Find("Exterior").Find("ExteriorSmoke");
        float start = ring.rotation.eulerAngles.z;
        Engine.Run(3f);
        // 3 s at 2 degrees a second gives +6.
        Assert.Equal(start + 6, ring.rotation.eulerAngles.z, 2);
        ring.GetComponent<SpriteRotator>().perFixedFrame = true;
        Engine.Run(1f);
        // 60 frames of 1/60 s run 50 fixed steps of 0.02 s, so 1 degree a fixed step adds 50.
        Assert.Equal(start + 6 + 50, ring.rotation.eulerAngles.z, 2);
    }
}
