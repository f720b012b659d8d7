/*
 * Lists the drivable car models with their paint material names and colours, and registers the
 * menu prefabs: a car skin that holds one child per model, and one lobby model per site ID. Within
 * each Cars entry the materials and colours line up by index, for example pickup_truck_red with
 * Color.red.
 */
using UnityEngine;

namespace Player
{
    public static partial class Prefabs
    {
        /// <summary>The car models of CarModelManager with their paint materials ("CarMaterials/name") and colours.</summary>
        public static readonly (string model, string[] materials, Color[] colors)[] Cars =
        {
            ("PickupTruck", new[] { "pickup_truck_light_blue", "pickup_truck_red", "pickup_truck_black" },
                new[] { new Color(0.5f, 0.8f, 1f), Color.red, Color.black }),
            ("SUV", new[] { "suv_white", "suv_black" }, new[] { Color.white, Color.black }),
            ("Taxi", new[] { "taxi_yellow" }, new[] { Color.yellow }),
            ("Van1", new[] { "van_gray", "van_green" }, new[] { Color.gray, Color.green }),
            ("Coupe", new[] { "coupe_red", "coupe_blue", "coupe_silver" }, new[] { Color.red, Color.blue, new Color(0.75f, 0.75f, 0.75f) }),
            ("Hummer", new[] { "hummer_sand", "hummer_black" }, new[] { new Color(0.8f, 0.7f, 0.5f), Color.black }),
            ("CopCar", new[] { "cop_car" }, new[] { Color.blue }),
        };

        /// <summary>The site IDs that have a lobby model ("Sites/&lt;id&gt;Model", SiteCacheManager.siteModels).</summary>
        public static readonly string[] SiteIDs = { "Site1" };

        static partial void RegisterMenus()
        {
            Resources.RegisterPrefab("Cars/Car", BuildCar);
            // Each ID gives a path such as Sites/Site1Model, which holds just a renderer.
            foreach (string id in SiteIDs)
                Resources.RegisterPrefab("Sites/" + id + "Model", go => go.AddComponent<MeshRenderer>());
        }

        /// <summary>A car skin holding every model under "ModelContainer" (one renderer each) and a damage overlay.</summary>
        static void BuildCar(GameObject go)
        {
            CarSkin skin = go.AddComponent<CarSkin>();
            skin.damageMaterial = Resources.Load<Material>("CarMaterials/damage");
            GameObject models = new GameObject("ModelContainer");
            models.transform.parent = go.transform;
            // One child per Cars entry, named after its model and in the table's order; the game
            // scene's car rig builds the same seven names in the same order.
            foreach (var car in Cars)
            {
                GameObject model = new GameObject(car.model);
                model.transform.parent = models.transform;
                model.AddComponent<MeshRenderer>();
            }
        }
    }
}
