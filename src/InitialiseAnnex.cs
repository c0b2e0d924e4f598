/*
 * Builds the annex room prefab that Module registers as a breach room: a fake-prefab root carrying
 * AnnexController, with every sprite, trigger, collider and light attached below it. Init reads
 * Module's sprite collection and animation library, so it must run after Module loads them and
 * before the room is registered. Most children are tk2d sprites from that one collection, placed
 * by local offset and layered by HeightOffGround, from the sky at -40 up to the wall borders and
 * rocks at 20. The gameplay pieces are an exit trigger with AnnexWarper, a floor platform, a
 * FallForcer trigger and border bodies that block movement and bullets.
 */
namespace BreachExpansion
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using BepInEx;
    using Alexandria.ItemAPI;
    using Alexandria.DungeonAPI;
    using UnityEngine;

    public static class InitialiseAnnex
    {
        /// <summary>
        /// Every SpriteFromBundle, GetSpriteIdByName and GetClipIdByName call below reads
        /// Module.expandedBreachSpriteCollection or Module.expandedBreachAnimationCollection, so
        /// both must be loaded first; each call builds a new root and overwrites Module.AnnexRoom.
        /// </summary>
        public static void Init()
        {
            Module.AnnexRoom = new GameObject("Annex Room");
            // The root is made a fake prefab before any child is attached, so everything parented
            // below becomes part of that template.
            Module.AnnexRoom.MakeFakePrefab();
            Module.AnnexRoom.AddComponent<AnnexController>();
            // Given the same child name as the warp point Module puts under the entrance; at
            // (7.1875, 15.0625) it sits just above the exit trigger at (5, 13.9375), and the fall
            // forcer's own warp_point copies this offset further down.
            GameObject WarpPoint = new GameObject("warp_point");
            WarpPoint.transform.SetParent(Module.AnnexRoom.transform);
            WarpPoint.transform.localPosition = new Vector3(7.1875f, 15.0625f);
            GameObject OutWarperTrigger = new GameObject("Out_Warper");
            OutWarperTrigger.transform.SetParent(Module.AnnexRoom.transform);
            OutWarperTrigger.transform.localPosition = new Vector3(5f, 13.9375f);
            // The object was just created, so GetOrAddComponent adds a fresh rigidbody; tile map
            // collision is off while collision with other bodies is on.
            SpeculativeRigidbody OutWarperRigidbody = OutWarperTrigger.GetOrAddComponent<SpeculativeRigidbody>();
            OutWarperRigidbody.CollideWithTileMap = false;
            OutWarperRigidbody.CollideWithOthers = true;
            // One manual trigger box, 17 by 34 pixels with zero offsets, so it starts at the
            // object's origin and extends up and right from (5, 13.9375); being a trigger, it
            // reports overlaps rather than blocking.
            OutWarperRigidbody.PixelColliders = new List<PixelCollider>
                {
                    new PixelCollider
                    {
                        ColliderGenerationMode = PixelCollider.PixelColliderGeneration.Manual,
                        CollisionLayer = CollisionLayer.HighObstacle,
                        ManualWidth = 17,
                        ManualHeight = 34,
                        ManualOffsetX = 0,
                        ManualOffsetY = 0,
                        IsTrigger = true
                    }
                };
            AnnexWarper OutWarper = OutWarperTrigger.AddComponent<AnnexWarper>();
            // WarpOut is set only on this instance; the entrance built in Module leaves it at its
            // default.
            OutWarper.WarpOut = true;
            // Decorative pieces follow one pattern: build a sprite from the shared collection by
            // name, parent it under the room, set its local offset, then swap the shader and set
            // usesOverrideMaterial alongside it.
            GameObject floor = ItemBuilder.SpriteFromBundle("floors_001", Module.expandedBreachSpriteCollection.GetSpriteIdByName("floors_001"), Module.expandedBreachSpriteCollection, new GameObject("Floor"));
            floor.transform.SetParent(Module.AnnexRoom.transform);
            floor.transform.localPosition = new Vector3(0f, 0f);
            // The floor, walls and exterior pieces turn light probes off, while the wall borders,
            // void layer, hanging sprites, rocks and distant structures blend them.
            floor.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            floor.GetComponent<tk2dSprite>().renderer.material.shader = ShaderCache.Acquire("Brave/LitTk2dCustomFalloffTiltedCutout");
            floor.GetComponent<tk2dSprite>().usesOverrideMaterial = true;
            // At -2 the floor sits above the walls at -10, the water and smoke at -15 and the sky
            // at -40, and below the gradient at 15 and the top layers at 19 to 20.
            floor.GetComponent<tk2dSprite>().HeightOffGround = -2;
            floor.GetComponent<tk2dSprite>().IsPerpendicular = false;
            // A single trigger collider on the Pickup layer with no manual size, so its shape is
            // left to the collider's default generation mode; the body can be carried and collides
            // with the tile map.
            SpeculativeRigidbody floorRigidbody = floor.GetOrAddComponent<SpeculativeRigidbody>();
            floorRigidbody.CollideWithTileMap = true;
            floorRigidbody.CanBeCarried = true;
            floorRigidbody.CollideWithOthers = true;
            floorRigidbody.PixelColliders = new List<PixelCollider>
                {
                    new PixelCollider()
                    {
                     CollisionLayer = CollisionLayer.Pickup,
                     IsTrigger = true,
                    }
                };
            // The floor also gets a MovingPlatform set StaticForPitfall and isPassable, paired
            // with the carriable trigger body above.
            MovingPlatform TileMapPlatform = floor.AddComponent<MovingPlatform>();
            TileMapPlatform.StaticForPitfall = true;
            TileMapPlatform.isPassable = true;
            // The wall border layer sits at height 20, the top of this room's layers, and like the
            // floor is laid flat with IsPerpendicular off.
            GameObject wallBorderUpper = ItemBuilder.SpriteFromBundle("walltoppers_001", Module.expandedBreachSpriteCollection.GetSpriteIdByName("walltoppers_001"), Module.expandedBreachSpriteCollection, new GameObject("Wall Borders"));
            wallBorderUpper.transform.SetParent(Module.AnnexRoom.transform);
            wallBorderUpper.transform.localPosition = new Vector3(5.125f, 7.375f);
            wallBorderUpper.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
            wallBorderUpper.GetComponent<tk2dSprite>().renderer.material.shader = ShaderCache.Acquire("Brave/LitTk2dCustomFalloffTiltedCutout");
            wallBorderUpper.GetComponent<tk2dSprite>().usesOverrideMaterial = true;
            wallBorderUpper.GetComponent<tk2dSprite>().HeightOffGround = 20f;
            wallBorderUpper.GetComponent<tk2dSprite>().IsPerpendicular = false;


            // The lower, upper, corridor and entrance walls share height -10 and, unlike the floor
            // and borders, leave IsPerpendicular at its default.
            GameObject wallLower = ItemBuilder.SpriteFromBundle("lowerwalls_001", Module.expandedBreachSpriteCollection.GetSpriteIdByName("lowerwalls_001"), Module.expandedBreachSpriteCollection, new GameObject("Lower Level Wall"));
            wallLower.transform.SetParent(Module.AnnexRoom.transform);
            wallLower.transform.localPosition = new Vector3(6.125f, 18.0625f);
            wallLower.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            wallLower.GetComponent<tk2dSprite>().renderer.material.shader = ShaderCache.Acquire("Brave/LitTk2dCustomFalloffTiltedCutout");
            wallLower.GetComponent<tk2dSprite>().usesOverrideMaterial = true;
            wallLower.GetComponent<tk2dSprite>().HeightOffGround = -10f;

            GameObject wallUpper = ItemBuilder.SpriteFromBundle("upperwalls_001", Module.expandedBreachSpriteCollection.GetSpriteIdByName("upperwalls_001"), Module.expandedBreachSpriteCollection, new GameObject("Upper Level Wall"));
            wallUpper.transform.SetParent(Module.AnnexRoom.transform);
            wallUpper.transform.localPosition = new Vector3(11.75f, 34.625f);
            wallUpper.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            wallUpper.GetComponent<tk2dSprite>().renderer.material.shader = ShaderCache.Acquire("Brave/LitTk2dCustomFalloffTiltedCutout");
            wallUpper.GetComponent<tk2dSprite>().usesOverrideMaterial = true;
            wallUpper.GetComponent<tk2dSprite>().HeightOffGround = -10f;

            GameObject wallCorridor = ItemBuilder.SpriteFromBundle("corridorwall_001", Module.expandedBreachSpriteCollection.GetSpriteIdByName("corridorwall_001"), Module.expandedBreachSpriteCollection, new GameObject("Corridor Wall"));
            wallCorridor.transform.SetParent(Module.AnnexRoom.transform);
            wallCorridor.transform.localPosition = new Vector3(20.625f, 32.0625f);
            wallCorridor.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            wallCorridor.GetComponent<tk2dSprite>().renderer.material.shader = ShaderCache.Acquire("Brave/LitTk2dCustomFalloffTiltedCutout");
            wallCorridor.GetComponent<tk2dSprite>().usesOverrideMaterial = true;
            wallCorridor.GetComponent<tk2dSprite>().HeightOffGround = -10f;

            GameObject wallEntrance = ItemBuilder.SpriteFromBundle("entrancewall_001", Module.expandedBreachSpriteCollection.GetSpriteIdByName("entrancewall_001"), Module.expandedBreachSpriteCollection, new GameObject("Entrance Wall"));
            wallEntrance.transform.SetParent(Module.AnnexRoom.transform);
            wallEntrance.transform.localPosition = new Vector3(5.1875f, 16);
            wallEntrance.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            wallEntrance.GetComponent<tk2dSprite>().renderer.material.shader = ShaderCache.Acquire("Brave/LitTk2dCustomFalloffTiltedCutout");
            wallEntrance.GetComponent<tk2dSprite>().usesOverrideMaterial = true;
            wallEntrance.GetComponent<tk2dSprite>().HeightOffGround = -10f;

            // The gradient sits at y 13.875, just below the entrance wall at y 16, and at height
            // 15 it is layered over all four walls.
            GameObject wallEntranceGradient = ItemBuilder.SpriteFromBundle("entrancegradient_001", Module.expandedBreachSpriteCollection.GetSpriteIdByName("entrancegradient_001"), Module.expandedBreachSpriteCollection, new GameObject("Entrance Gradient"));
            wallEntranceGradient.transform.SetParent(Module.AnnexRoom.transform);
            wallEntranceGradient.transform.localPosition = new Vector3(5.1875f, 13.875f);
            wallEntranceGradient.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            // The only sprite here given the non-cutout variant of the shader the other pieces
            // use.
            wallEntranceGradient.GetComponent<tk2dSprite>().renderer.material.shader = ShaderCache.Acquire("Brave/LitTk2dCustomFalloffTilted");
            wallEntranceGradient.GetComponent<tk2dSprite>().usesOverrideMaterial = true;
            wallEntranceGradient.GetComponent<tk2dSprite>().HeightOffGround = 15f;

            // No localPosition is assigned to the void layer, unlike the other sprites.
            GameObject void_fog = ItemBuilder.SpriteFromBundle("void_001", Module.expandedBreachSpriteCollection.GetSpriteIdByName("void_001"), Module.expandedBreachSpriteCollection, new GameObject("Void Layer"));
            void_fog.transform.SetParent(Module.AnnexRoom.transform);
            void_fog.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
            void_fog.GetComponent<tk2dSprite>().renderer.material.shader = ShaderCache.Acquire("Brave/LitTk2dCustomFalloffTiltedCutout");
            void_fog.GetComponent<tk2dSprite>().usesOverrideMaterial = true;
            void_fog.GetComponent<tk2dSprite>().HeightOffGround = 19f;
            void_fog.GetComponent<tk2dSprite>().IsPerpendicular = false;

            // Animated pieces add a tk2dSpriteAnimator on the shared library, set both
            // defaultClipId and DefaultClipId to the named clip, and turn on playAutomatically so
            // the clip starts without any call.
            GameObject bullat = ItemBuilder.SpriteFromBundle("hangingbullats_001", Module.expandedBreachSpriteCollection.GetSpriteIdByName("hangingbullats_001"), Module.expandedBreachSpriteCollection, new GameObject("Hanging Bullats"));
            bullat.transform.SetParent(Module.AnnexRoom.transform);
            bullat.transform.localPosition = new Vector3(49.4375f, 27.9375f);
            bullat.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
            tk2dSprite bullatsprite = bullat.GetComponent<tk2dSprite>();
            bullatsprite.renderer.material.shader = ShaderCache.Acquire("Brave/LitTk2dCustomFalloffTiltedCutout");
            bullatsprite.usesOverrideMaterial = true;
            bullatsprite.HeightOffGround = 19f;
            bullatsprite.IsPerpendicular = false;
            tk2dSpriteAnimator bullatAnim = bullat.GetOrAddComponent<tk2dSpriteAnimator>();
            bullatAnim.Library = Module.expandedBreachAnimationCollection;
            bullatAnim.defaultClipId = Module.expandedBreachAnimationCollection.GetClipIdByName("hangingbullat_idle");
            bullatAnim.DefaultClipId = Module.expandedBreachAnimationCollection.GetClipIdByName("hangingbullat_idle");
            bullatAnim.playAutomatically = true;

            // Both rock layers repeat the animated pattern at height 20, the top at (44.5625,
            // 24.75) and the bottom at (46.375, 10.8125), each with its own clip.
            GameObject floatyrocks_top = ItemBuilder.SpriteFromBundle("floatyrocks_top_001", Module.expandedBreachSpriteCollection.GetSpriteIdByName("floatyrocks_top_001"), Module.expandedBreachSpriteCollection, new GameObject("Floating Rocks Upper"));
            floatyrocks_top.transform.SetParent(Module.AnnexRoom.transform);
            floatyrocks_top.transform.localPosition = new Vector3(44.5625f, 24.75f);
            floatyrocks_top.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
            tk2dSprite floatytopsprite = floatyrocks_top.GetComponent<tk2dSprite>();
            floatytopsprite.renderer.material.shader = ShaderCache.Acquire("Brave/LitTk2dCustomFalloffTiltedCutout");
            floatytopsprite.usesOverrideMaterial = true;
            floatytopsprite.HeightOffGround = 20f;
            floatytopsprite.IsPerpendicular = false;
            tk2dSpriteAnimator floatytopAnim = floatyrocks_top.GetOrAddComponent<tk2dSpriteAnimator>();
            floatytopAnim.Library = Module.expandedBreachAnimationCollection;
            floatytopAnim.defaultClipId = Module.expandedBreachAnimationCollection.GetClipIdByName("floatyrocks_top");
            floatytopAnim.DefaultClipId = Module.expandedBreachAnimationCollection.GetClipIdByName("floatyrocks_top");
            floatytopAnim.playAutomatically = true;

            GameObject floatyrocks_bottom = ItemBuilder.SpriteFromBundle("floatyrocks_bottom_001", Module.expandedBreachSpriteCollection.GetSpriteIdByName("floatyrocks_bottom_001"), Module.expandedBreachSpriteCollection, new GameObject("Floating Rocks Lower"));
            floatyrocks_bottom.transform.SetParent(Module.AnnexRoom.transform);
            floatyrocks_bottom.transform.localPosition = new Vector3(46.375f, 10.8125f);
            floatyrocks_bottom.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
            tk2dSprite floatybotsprite = floatyrocks_bottom.GetComponent<tk2dSprite>();
            floatybotsprite.renderer.material.shader = ShaderCache.Acquire("Brave/LitTk2dCustomFalloffTiltedCutout");
            floatybotsprite.usesOverrideMaterial = true;
            floatybotsprite.HeightOffGround = 20f;
            floatybotsprite.IsPerpendicular = false;
            tk2dSpriteAnimator floatybotAnim = floatyrocks_bottom.GetOrAddComponent<tk2dSpriteAnimator>();
            floatybotAnim.Library = Module.expandedBreachAnimationCollection;
            floatybotAnim.defaultClipId = Module.expandedBreachAnimationCollection.GetClipIdByName("floatyrocks_bottom");
            floatybotAnim.DefaultClipId = Module.expandedBreachAnimationCollection.GetClipIdByName("floatyrocks_bottom");
            floatybotAnim.playAutomatically = true;

            // An empty grouping object; the water, sky, smoke and fall forcer hang under it, while
            // the distant structures go straight under the room.
            GameObject exterior = new GameObject("Exterior");
            exterior.transform.SetParent(Module.AnnexRoom.transform);

            GameObject extWater = ItemBuilder.SpriteFromBundle("exterior_water", Module.expandedBreachSpriteCollection.GetSpriteIdByName("exterior_water"), Module.expandedBreachSpriteCollection, new GameObject("ExteriorWater"));
            extWater.transform.SetParent(exterior.transform);
            extWater.transform.localPosition = new Vector3(43.875f, 6.875f);
            extWater.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            // The water gets no shader swap here; its whole material is replaced in the block
            // below.
            var extWaterSprite = extWater.GetComponent<tk2dSprite>();
            extWaterSprite.usesOverrideMaterial = true;
            extWaterSprite.HeightOffGround = -15f;
            extWaterSprite.IsPerpendicular = false;
            tk2dSpriteAnimator extWaterAnim = extWater.GetOrAddComponent<tk2dSpriteAnimator>();
            extWaterAnim.Library = Module.expandedBreachAnimationCollection;
            extWaterAnim.defaultClipId = Module.expandedBreachAnimationCollection.GetClipIdByName("exterior_water");
            extWaterAnim.DefaultClipId = Module.expandedBreachAnimationCollection.GetClipIdByName("exterior_water");
            extWaterAnim.playAutomatically = true;
            {
                // The inner block only scopes mat. A copy of the GunNut enemy sprite's material
                // serves as a template, so the water renders with that material's shader and
                // settings while taking the water sprite's own texture.
                Material mat = new Material(EnemyDatabase.GetOrLoadByName("GunNut").sprite.renderer.material);
                mat.mainTexture = extWaterSprite.renderer.material.mainTexture;
                // The emissive colour is (198, 151, 255) on a 0 to 255 scale, with
                // _EmissiveColorPower 5 and _EmissivePower 0.5 setting its strength.
                mat.SetColor("_EmissiveColor", new Color(0.7764706f, 0.5921569f, 1f));
                mat.SetFloat("_EmissiveColorPower", 5f);
                mat.SetFloat("_EmissivePower", 0.5f);
                // The copy replaces the sprite's material only after its texture is taken from the
                // old one; usesOverrideMaterial was already set above.
                extWaterSprite.renderer.material = mat;
            }
            // The sky is the lowest layer at -40, keeps its bundle material with no shader swap,
            // and sits 0.125 units right of the distant structures at (45.4375, 22.125).
            GameObject extSky = ItemBuilder.SpriteFromBundle("exterior_sky", Module.expandedBreachSpriteCollection.GetSpriteIdByName("exterior_sky"), Module.expandedBreachSpriteCollection, new GameObject("ExteriorSky"));
            extSky.transform.SetParent(exterior.transform);
            extSky.transform.localPosition = new Vector3(45.5625f, 22.125f);
            extSky.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            var extSkySprite = extSky.GetComponent<tk2dSprite>();
            extSkySprite.HeightOffGround = -40f;
            extSkySprite.IsPerpendicular = false;

            GameObject extSmoke = ItemBuilder.SpriteFromBundle("smokering", Module.expandedBreachSpriteCollection.GetSpriteIdByName("smokering"), Module.expandedBreachSpriteCollection, new GameObject("ExteriorSmoke"));
            extSmoke.transform.SetParent(exterior.transform);
            extSmoke.transform.localPosition = new Vector3(60.8125f, 38.5f);
            extSmoke.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            var extSmokeSprite = extSmoke.GetComponent<tk2dSprite>();
            extSmokeSprite.HeightOffGround = -15f;
            extSmokeSprite.IsPerpendicular = false;
            // perFixedFrame stays false, so the rotator turns the smoke by degreesPerSecond scaled
            // by frame time: at 2 degrees per second a full turn takes 180 seconds, always in the
            // same direction since randomiseInitialDirection stays false.
            extSmokeSprite.gameObject.AddComponent<SpriteRotator>().degreesPerSecond = 2;

            GameObject distant_gameobjects = ItemBuilder.SpriteFromBundle("distant_objects", Module.expandedBreachSpriteCollection.GetSpriteIdByName("distant_objects"),Module.expandedBreachSpriteCollection, new GameObject("Distant Structures"));
            distant_gameobjects.transform.SetParent(Module.AnnexRoom.transform);
            distant_gameobjects.transform.localPosition = new Vector3(45.4375f, 22.125f);
            distant_gameobjects.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
            distant_gameobjects.GetComponent<tk2dSprite>().renderer.material.shader = ShaderCache.Acquire("Brave/LitTk2dCustomFalloffTiltedCutout");
            distant_gameobjects.GetComponent<tk2dSprite>().usesOverrideMaterial = true;
            distant_gameobjects.GetComponent<tk2dSprite>().HeightOffGround = 19f;
            distant_gameobjects.GetComponent<tk2dSprite>().IsPerpendicular = false;

            // The fall forcer is configured in full before it is parented; its one trigger
            // collider on HighObstacle has no manual size, leaving the shape to the default
            // generation mode.
            GameObject forcer = ItemBuilder.SpriteFromBundle("fallforcer_001", Module.expandedBreachSpriteCollection.GetSpriteIdByName("fallforcer_001"), Module.expandedBreachSpriteCollection, new GameObject("Fall Forcer"));
            var forcerSprite = forcer.GetComponent<tk2dSprite>();
            forcerSprite.IsPerpendicular = false;
            forcerSprite.HeightOffGround = -20f;
            SpeculativeRigidbody forcerRigidbody = forcer.GetOrAddComponent<SpeculativeRigidbody>();
            // Velocity and MaxVelocity are zero and pushing, carrying and collider rechecks on
            // rotation or scale are all off, so the body holds still.
            forcerRigidbody.CollideWithOthers = true;
            forcerRigidbody.CollideWithTileMap = false;
            forcerRigidbody.Velocity = Vector2.zero;
            forcerRigidbody.MaxVelocity = Vector2.zero;
            forcerRigidbody.ForceAlwaysUpdate = false;
            forcerRigidbody.CanPush = false;
            forcerRigidbody.CanBePushed = false;
            forcerRigidbody.PushSpeedModifier = 1;
            forcerRigidbody.CanCarry = false;
            forcerRigidbody.CanBeCarried = false;
            forcerRigidbody.PreventPiercing = false;
            forcerRigidbody.SkipEmptyColliders = false;
            forcerRigidbody.RecheckTriggers = false;
            forcerRigidbody.UpdateCollidersOnRotation = false;
            forcerRigidbody.UpdateCollidersOnScale = false;
            forcerRigidbody.PixelColliders = new List<PixelCollider>
                {
                    new PixelCollider()
                    {
                        CollisionLayer=CollisionLayer.HighObstacle,
                        IsTrigger = true,
                    },
                };
            // Parented under Exterior only after its rigidbody is set up, the same order the
            // border bodies use below.
            forcer.transform.SetParent(exterior.transform);
            // The forcer sits at the room's origin, so its warp_point is the room's landing spot.
            forcer.AddComponent<FallForcer>();
            GameObject ForcerWarpPoint = new GameObject("warp_point");
            ForcerWarpPoint.transform.SetParent(forcer.transform);
            // Copies the room warp point's offset, (7.1875, 15.0625), so this child sits at that
            // spot relative to the forcer, as the room's own point does relative to the room.
            ForcerWarpPoint.transform.localPosition = WarpPoint.transform.localPosition;

            GameObject RigidBodies = new GameObject("Rigid Bodies");
            RigidBodies.transform.SetParent(Module.AnnexRoom.transform);
            // Each name is both a sprite to build and the shape source for one border body.
            List<string> rigidbodyColliders = new List<string>
            {
                "rigidbody_center_001",
                "rigidbody_walls_upper_001",
                "rigidbody_walls_lower_001",
                "rigidbody_walls_juttingin_001",
                "rigidbody_walls_juttingin_002",
            };
            foreach (string str in rigidbodyColliders)
            {
                // Every body gets the same object name, Border Collider, so the five cannot be
                // told apart by name.
                GameObject body = ItemBuilder.SpriteFromBundle(str, Module.expandedBreachSpriteCollection.GetSpriteIdByName(str), Module.expandedBreachSpriteCollection, new GameObject("Border Collider"));
                var bodySprite = body.GetComponent<tk2dSprite>();
                bodySprite.IsPerpendicular = false;
                bodySprite.HeightOffGround = -20;
                SpeculativeRigidbody bodyRigidbody = body.GetOrAddComponent<SpeculativeRigidbody>();
                bodyRigidbody.CollideWithOthers = true;
                bodyRigidbody.CollideWithTileMap = false;
                bodyRigidbody.Velocity = Vector2.zero;
                bodyRigidbody.MaxVelocity = Vector2.zero;
                bodyRigidbody.ForceAlwaysUpdate = false;
                bodyRigidbody.CanPush = false;
                bodyRigidbody.CanBePushed = false;
                bodyRigidbody.PushSpeedModifier = 1;
                bodyRigidbody.CanCarry = false;
                bodyRigidbody.CanBeCarried = false;
                bodyRigidbody.PreventPiercing = false;
                bodyRigidbody.SkipEmptyColliders = false;
                bodyRigidbody.RecheckTriggers = false;
                bodyRigidbody.UpdateCollidersOnRotation = false;
                bodyRigidbody.UpdateCollidersOnScale = false;
                // Two solid, non-trigger colliders per body with no manual size: LowObstacle for
                // movement and BulletBlocker for projectiles, both shaped by the default
                // generation mode.
                bodyRigidbody.PixelColliders = new List<PixelCollider>
                {
                    new PixelCollider
                    {
                        CollisionLayer=CollisionLayer.LowObstacle,
                    },
                    new PixelCollider
                    {
                        CollisionLayer=CollisionLayer.BulletBlocker,
                    },
                };
                // Grouped under Rigid Bodies after each body is fully configured.
                body.transform.SetParent(RigidBodies.transform);
            }

            GameObject Lights = new GameObject("Lights");
            Lights.transform.SetParent(Module.AnnexRoom.transform);
            // Each light is an Instantiate copy of a game prefab loaded by asset path, so the
            // loaded prefab stays unchanged and each copy is placed on its own.
            GameObject hallOrange = UnityEngine.Object.Instantiate(LoadHelper.LoadAssetFromAnywhere<GameObject>("assets/data/lights/gungeon light (orange).prefab"));
            hallOrange.transform.SetParent(Lights.transform);
            hallOrange.transform.localPosition = new Vector3(26, 15.875f);
            GameObject foyerLight1 = UnityEngine.Object.Instantiate(LoadHelper.LoadAssetFromAnywhere<GameObject>("assets/data/lights/foyer light.prefab"));
            foyerLight1.transform.SetParent(Lights.transform);
            // The two foyer lights share y 31.375 and stand 19.375 units apart in x, from 16.1875
            // to 35.5625.
            foyerLight1.transform.localPosition = new Vector3(16.1875f, 31.375f);
            GameObject foyerLight2 = UnityEngine.Object.Instantiate(LoadHelper.LoadAssetFromAnywhere<GameObject>("assets/data/lights/foyer light.prefab"));
            foyerLight2.transform.SetParent(Lights.transform);
            foyerLight2.transform.localPosition = new Vector3(35.5625f, 31.375f);
            GameObject hallBlue = UnityEngine.Object.Instantiate(LoadHelper.LoadAssetFromAnywhere<GameObject>("assets/data/lights/gungeon light (blue).prefab"));
            hallBlue.transform.SetParent(Lights.transform);
            // The blue hall light at (45.875, 15.25) sits roughly 20 units right of the orange one
            // at (26, 15.875).
            hallBlue.transform.localPosition = new Vector3(45.875f, 15.25f);
        }
    }
}
