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

        /// <summary>A UI root with its NGUI camera (the main camera where EasyTouch picks with it).</summary>
        static GameObject NewUIRoot(bool mainCamera = false)
        {
            GameObject root = Obj("UI Root");
            root.AddComponent<UIRoot>();
            GameObject cam = Obj("Camera", root);
            if (mainCamera) cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            cam.AddComponent<UICamera>();
            return root;
        }

        /// <summary>The anchor panel under a UI root that a screen's widgets go in.</summary>
        static GameObject Anchor(GameObject root)
        {
            GameObject anchor = Obj("Anchor", root);
            anchor.AddComponent<UIPanel>();
            return anchor;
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
