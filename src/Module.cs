/*
 * Registers the plugin with BepInEx and, once the game manager has started, loads the asset
 * bundle, sprite collection and animation library into static fields that the other classes read.
 * It then applies every Harmony patch in the assembly, builds the annex entrance as a fake prefab,
 * and calls InitialiseAnnex.Init. Both objects are finally handed to BreachUtility, so Init must
 * finish first or AnnexRoom would still be null.
 */
namespace BreachExpansion
{
    using System.Collections.Generic;
    using System.Reflection;

    using BepInEx;
    using HarmonyLib;
    using Alexandria.ItemAPI;
    using Alexandria.DungeonAPI;
    using UnityEngine;

    [BepInDependency("alexandria.etgmod.alexandria", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("etgmodding.etg.mtgapi", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin(GUID, NAME, VERSION)]
    public class Module : BaseUnityPlugin
    {
        public const string GUID = "weltemex.etg.breachexpansion";
        public const string NAME = "Breach Expansion";
        public const string VERSION = "1.0.0";
        public const string TEXT_COLOR = "#9edebd";

        public static string FilePathFolder;
        public  static AssetBundle assetBundle;
        public static tk2dSpriteCollectionData expandedBreachSpriteCollection;
        public static tk2dSpriteAnimation expandedBreachAnimationCollection;
        public static GameObject AnnexWarper;
        public static GameObject AnnexRoom;
        public static GameObject currentWarper;

        public void Start()
        {
            // Setup waits until WaitForGameManagerStart calls GMStart with the game manager.
            ETGModMainBehaviour.WaitForGameManagerStart(GMStart);
        }

        public void GMStart(GameManager g)
        {
            Module.FilePathFolder = ETGMod.FolderPath(this);
            Module.assetBundle = AssetBundleLoader.LoadAssetBundleFromLiterallyAnywhere("extbreachbundle", false);
            // Both collections load before anything calls SpriteFromBundle or GetClipIdByName,
            // here or in InitialiseAnnex.
            Module.expandedBreachSpriteCollection = AssetBundleLoader.FastLoadSpriteCollection(Module.assetBundle, "ExpandedBreachCollection", "ExpandedBreachCollection_Material.mat");
            Module.expandedBreachAnimationCollection = assetBundle.LoadAsset<GameObject>("extendedBreachAnim").GetComponent<tk2dSpriteAnimation>();
            Harmony harmonyInstance = new Harmony(GUID);
            harmonyInstance.PatchAll(Assembly.GetExecutingAssembly());

            Module.AnnexWarper = ItemBuilder.SpriteFromBundle("annexentrance_001", Module.expandedBreachSpriteCollection.GetSpriteIdByName("annexentrance_001"), Module.expandedBreachSpriteCollection, new GameObject("Annex Entrance"));
            Module.AnnexWarper.MakeFakePrefab();
            tk2dSprite warperSprite = AnnexWarper.GetComponent<tk2dSprite>();
            warperSprite.HeightOffGround = 25;
            warperSprite.IsPerpendicular = false;
            AnnexWarper.GetComponent<MeshRenderer>().material.shader = ShaderCache.Acquire("Brave/LitTk2dCustomFalloffTiltedCutout");
            warperSprite.usesOverrideMaterial = true;
            warperSprite.renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
            // The colliders this helper sets are replaced below by one manual trigger of the same
            // size and offset: 17 by 39 pixels starting 9 pixels left of the origin, so it spans x
            // from -9 to 8.
            SpeculativeRigidbody body = warperSprite.SetUpSpeculativeRigidbody(new IntVector2(-9, 0), new IntVector2(17, 39));
            body.CollideWithTileMap = false;
            body.CollideWithOthers = true;
            body.PixelColliders = new List<PixelCollider>
                {
                    new PixelCollider
                    {
                        ColliderGenerationMode = PixelCollider.PixelColliderGeneration.Manual,
                        CollisionLayer = CollisionLayer.HighObstacle,
                        ManualWidth = 17,
                        ManualHeight = 39,
                        ManualOffsetX = -9,
                        ManualOffsetY = 0,
                        IsTrigger = true
                    }
                };
            Module.AnnexWarper.AddComponent<AnnexWarper>();
            GameObject WarpPoint = new GameObject("warp_point");
            WarpPoint.transform.SetParent(Module.AnnexWarper.transform);
            // Shares its child name with the room's warp point; this one sits at (-1.8125, 1.5)
            // beside the entrance.
            WarpPoint.transform.localPosition = new Vector3(-1.8125f, 1.5f);

            // Runs only after the collections above are loaded, since Init reads them.
            InitialiseAnnex.Init();


            //register breach functionality
            BreachUtility.RegisterNewBreachObject(AnnexWarper, new Vector2(65.1909f, 17.625f), null);
            // The room is registered under the id breachexpansion:eastwing with an 80 by 45 size.
            BreachUtility.RegisterNewBreachRoom("breachexpansion:eastwing", AnnexRoom, new IntVector2(80, 45));

        }
    }
}
