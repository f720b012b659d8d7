// Stand-in for UnityEngine.Camera (Unity engine): pinhole/orthographic projection maths from its Transform and Screen, no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        float? fixedAspect;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float aspect { get => fixedAspect ?? (pixelHeight > 0 ? pixelWidth / pixelHeight : 1f); set => fixedAspect = value; }
        public void ResetAspect() { fixedAspect = null; }

        // Nothing renders here, so this is only set by a stand-in that sends per-camera render callbacks.
        public static Camera current { get; internal set; }

        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    var c = (Camera)o;
                    if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }
        public static Camera mainCamera => main;

        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    var c = (Camera)o;
                    if (c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
                }
                list.Sort((a, b) => a.depth.CompareTo(b.depth));
                return list.ToArray();
            }
        }
        public static int allCamerasCount => allCameras.Length;

        float ScreenW => targetTexture != null ? targetTexture.width : Screen.width;
        float ScreenH => targetTexture != null ? targetTexture.height : Screen.height;

        public Rect pixelRect
        {
            get { Rect r = rect; return new Rect(r.x * ScreenW, r.y * ScreenH, r.width * ScreenW, r.height * ScreenH); }
            set { rect = new Rect(value.x / ScreenW, value.y / ScreenH, value.width / ScreenW, value.height / ScreenH); }
        }
        public float pixelWidth => pixelRect.width;
        public float pixelHeight => pixelRect.height;
        public float GetScreenWidth() => pixelWidth;
        public float GetScreenHeight() => pixelHeight;

        /// <summary>
        /// Empty in this stub, unlike Unity, where this renders the camera's view immediately.
        /// </summary>
        public void Render() { }

        // Half the view height at depth z in camera space.
        float HalfHeight(float z) => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * z;

        // Camera space: +z along the view, ignoring the transform's scale (as Unity's view matrix does).
        Vector3 ToView(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        Vector3 FromView(Vector3 view) => transform.position + transform.rotation * view;

        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;
        public Matrix4x4 projectionMatrix
        {
            get
            {
                float h = orthographicSize, w = h * aspect;
                return orthographic ? Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane) : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 v = ToView(world);
            float h = HalfHeight(orthographic ? 1f : v.z);
            if (h == 0f) return new Vector3(0.5f, 0.5f, v.z);
            return new Vector3(0.5f + v.x / (h * aspect) * 0.5f, 0.5f + v.y / h * 0.5f, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 vp)
        {
            float h = HalfHeight(vp.z);
            return FromView(new Vector3((vp.x * 2f - 1f) * h * aspect, (vp.y * 2f - 1f) * h, vp.z));
        }

        public Vector3 ViewportToScreenPoint(Vector3 vp)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + vp.x * r.width, r.y + vp.y * r.height, vp.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 sp)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0 ? (sp.x - r.x) / r.width : 0f, r.height != 0 ? (sp.y - r.y) / r.height : 0f, sp.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 world) => ViewportToScreenPoint(WorldToViewportPoint(world));
        public Vector3 ScreenToWorldPoint(Vector3 sp) => ViewportToWorldPoint(ScreenToViewportPoint(sp));

        // Rays start on the near plane, as in Unity.
        public Ray ViewportPointToRay(Vector3 vp)
        {
            Vector3 o = ViewportToWorldPoint(new Vector3(vp.x, vp.y, nearClipPlane));
            return new Ray(o, orthographic ? transform.forward : o - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 sp) => ViewportPointToRay(ScreenToViewportPoint(sp));
    }
}
