// Stand-in for Unity's render textures, Graphics, GL and Gizmos: nothing is drawn; clears and blits are
// recorded so a pass chain can be read back, and gizmo spheres are printed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        /// <summary>Temporaries handed out and not yet released.</summary>
        public static readonly List<RenderTexture> Temporaries = new List<RenderTexture>();
        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth = 0)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture GetTemporary(int width, int height)
        {
            var rt = new RenderTexture(width, height) { name = "Temporary " + (Temporaries.Count + 1) };
            Temporaries.Add(rt);
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp) => Temporaries.Remove(temp);
    }

    /// <summary>One recorded call: a clear of the render target with its colour, or a blit.</summary>
    public class RenderCall
    {
        public bool clear;
        public Texture source;
        public RenderTexture destination;
        public Material material;
        public Color color;

        public override string ToString() =>
            clear ? "Clear " + destination?.name + " " + color : "Blit " + source?.name + " -> " + destination?.name + " " + material?.name;
    }

    public static class Graphics
    {
        /// <summary>Every clear and blit since the scene was cleared, in order.</summary>
        public static readonly List<RenderCall> Calls = new List<RenderCall>();

#pragma warning disable CA2255 // The stubs hook themselves into the engine when loaded.
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void Init()
        {
            Engine.RenderStep += Render;
            Engine.SceneCleared += () =>
            {
                Calls.Clear();
                RenderTexture.Temporaries.Clear();
                RenderTexture.active = null;
            };
        }

        /// <summary>OnRenderImage on each camera object's scripts, with a screen-sized source and destination.</summary>
        static void Render()
        {
            foreach (var camera in Engine.All<Camera>().ToList())
            {
                var source = new RenderTexture(Screen.width, Screen.height) { name = camera.name + " source" };
                var destination = new RenderTexture(Screen.width, Screen.height) { name = camera.name + " destination" };
                Engine.Send(camera.gameObject, "OnRenderImage", source, destination);
            }
        }

        public static void SetRenderTarget(RenderTexture rt) => RenderTexture.active = rt;

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            RenderTexture.active = dest;
            Calls.Add(new RenderCall { source = source, destination = dest, material = mat });
        }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) =>
            Graphics.Calls.Add(new RenderCall { clear = true, destination = RenderTexture.active, color = backgroundColor });
    }

    public static class Gizmos
    {
        public static void DrawSphere(Vector3 center, float radius) => Engine.Print("Gizmo sphere " + center + " r " + radius);
    }

    public static partial class Engine
    {
        /// <summary>The editor's gizmo pass: OnDrawGizmos on the enabled scripts of active scene objects.</summary>
        public static void DrawGizmos()
        {
            foreach (var go in Objects.ToList())
            {
                Send(go, "OnDrawGizmos");
            }
        }
    }
}
