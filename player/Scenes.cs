using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The scene list in build order and the objects of each scene: just the components, children and
    /// field values that the game's scripts look up or bind.
    /// </summary>
    public static partial class Scenes
    {
        public static string WebServerURL = "http://127.0.0.1:8181";

        static readonly string[] Order =
        {
            "StartupScene", "MainMenu", "GameScene", "LobbyScene", "SiteScene", "CarSelectionScene",
            "GameOver", "BonusScene", "StoreScene", "StatsScene", "SettingsScene",
        };

        public static void Install()
        {
            Engine.Scenes = new List<string>(Order);
            Prefabs.Register();
            // The project's user layers, as its tag manager would list them.
            string[] layers = { "MapTiles", "MapElements", "Collectables", "Enemies", "GUI", "PerspectiveCar", "RoadSegments", "Roads" };
            for (int i = 0; i < layers.Length; i++) Engine.LayerNames[8 + i] = layers[i];
            // Each scene is built by the method of this class named after it (one partial file a scene).
            Engine.SceneBuilder = name =>
                typeof(Scenes).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)?.Invoke(null, null);
        }

        /// <summary>A new scene object, optionally under a parent.</summary>
        static GameObject Obj(string name, GameObject parent = null)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.parent = parent.transform;
            return go;
        }

        static void StartupScene()
        {
            StartupHandler handler = Obj("StartupHandler").AddComponent<StartupHandler>();
            handler.introAudio = Obj("IntroAudio").AddComponent<AudioSource>();
            handler.bg = Obj("bg");
            handler.logo1 = Obj("logo1");
            handler.logo2 = Obj("logo2");
            handler.loadingLabel = Obj("LoadingLabel");
            handler.loadingLabel.AddComponent<UILabel>().text = "Loading...";
            handler.loadingLabel.AddComponent<LoadingLabel>();
            foreach (GameObject go in new[] { handler.bg, handler.logo1, handler.logo2, handler.loadingLabel })
                go.SetActive(false);
        }
    }
}
