// Stand-in for Alexandria, the modding library: building sprites and templates, loading the
// plug-in's bundle, the game's light prefabs, and placing objects and rooms in the Breach.
using System;
using System.Collections.Generic;
using System.IO;
using Dungeonator;
using UnityEngine;

namespace Alexandria.ItemAPI
{
    public static class ItemBuilder
    {
        /// <summary>
        /// Gives the object a sprite of that id and a renderer with the collection's material.
        /// </summary>
        public static GameObject SpriteFromBundle(string spriteName, int spriteId, tk2dSpriteCollectionData collection, GameObject obj)
        {
            tk2dSprite sprite = obj.AddComponent<tk2dSprite>();
            sprite.Collection = collection;
            sprite.spriteId = spriteId;
            obj.AddComponent<MeshRenderer>().sharedMaterial = collection.material;
            return obj;
        }
    }

    public static class GameObjectExtensions
    {
        /// <summary>
        /// The object becomes an inactive template whose copies are active.
        /// </summary>
        public static void MakeFakePrefab(this GameObject obj)
        {
            obj.SetActive(false);
            obj.isFakePrefab = true;
        }

        public static T GetOrAddComponent<T>(this GameObject obj) where T : Component, new()
        {
            return obj.GetComponent<T>() ?? obj.AddComponent<T>();
        }

        public static SpeculativeRigidbody SetUpSpeculativeRigidbody(this tk2dSprite sprite, IntVector2 offset, IntVector2 dimensions)
        {
            SpeculativeRigidbody body = sprite.gameObject.GetOrAddComponent<SpeculativeRigidbody>();
            body.PixelColliders = new List<PixelCollider>
            {
                new PixelCollider
                {
                    ColliderGenerationMode = PixelCollider.PixelColliderGeneration.Manual,
                    ManualOffsetX = offset.x,
                    ManualOffsetY = offset.y,
                    ManualWidth = dimensions.x,
                    ManualHeight = dimensions.y
                }
            };
            return body;
        }
    }

    public static class AssetBundleLoader
    {
        /// <summary>
        /// Loads the first file of that name under the plug-in folder, which is the loader's own
        /// folder here. The flag changes nothing here.
        /// </summary>
        public static AssetBundle LoadAssetBundleFromLiterallyAnywhere(string name, bool flag)
        {
            return AssetBundle.LoadFromFile(Directory.GetFiles(AppContext.BaseDirectory, name, SearchOption.AllDirectories)[0]);
        }

        public static tk2dSpriteCollectionData FastLoadSpriteCollection(AssetBundle bundle, string collectionName, string materialName)
        {
            tk2dSpriteCollectionData collection = bundle.LoadAsset<GameObject>(collectionName).GetComponent<tk2dSpriteCollectionData>();
            collection.material = bundle.LoadAsset<Material>(materialName);
            return collection;
        }
    }

    public static class LoadHelper
    {
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// The game's prefabs, such as its lights, are templates named after their file.
        /// </summary>
        public static T LoadAssetFromAnywhere<T>(string path) where T : UnityEngine.Object
        {
            if (!prefabs.TryGetValue(path, out GameObject prefab))
            {
                prefabs[path] = prefab = new GameObject(Path.GetFileNameWithoutExtension(path));
                prefab.MakeFakePrefab();
            }
            return prefab as T;
        }
    }
}

namespace Alexandria.DungeonAPI
{
    /// <summary>
    /// Keeps what is registered for the Breach. When the Breach loads, each object is placed at its
    /// position and each room beyond the Breach's own area, as a room that GetAbsoluteRoom finds.
    /// </summary>
    public static class BreachUtility
    {
        public static readonly List<(GameObject prefab, Vector2 position, Action<GameObject> onPlaced)> Objects = new List<(GameObject, Vector2, Action<GameObject>)>();
        public static readonly List<(string id, GameObject prefab, IntVector2 size)> Rooms = new List<(string, GameObject, IntVector2)>();
        public static readonly List<GameObject> Placed = new List<GameObject>();

        static BreachUtility() => GameManager.BreachLoaded += Place;

        public static void RegisterNewBreachObject(GameObject prefab, Vector2 position, Action<GameObject> onPlaced)
        {
            Objects.Add((prefab, position, onPlaced));
        }

        public static void RegisterNewBreachRoom(string id, GameObject room, IntVector2 size)
        {
            Rooms.Add((id, room, size));
        }

        private static void Place(GameManager game)
        {
            Placed.Clear();
            foreach (var (prefab, position, onPlaced) in Objects)
            {
                GameObject copy = PlaceCopy(prefab, position);
                onPlaced?.Invoke(copy);
            }
            RoomHandler breach = game.Rooms[0];
            var at = new Vector2(breach.Position.x + breach.Size.x + 10, breach.Position.y);
            foreach (var (id, prefab, size) in Rooms)
            {
                game.Rooms.Add(new RoomHandler(id, at, size));
                PlaceCopy(prefab, at);
                at.x += size.x + 10;
            }
        }

        private static GameObject PlaceCopy(GameObject prefab, Vector2 position)
        {
            GameObject copy = GameObject.Instantiate(prefab);
            copy.transform.position = position;
            Placed.Add(copy);
            return copy;
        }
    }
}

namespace Alexandria.Misc
{
    /// <summary>
    /// The plug-in's behaviours import this namespace but call nothing in it; this only makes it exist.
    /// </summary>
    public static class Namespace { }
}
