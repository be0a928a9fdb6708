// Stand-in for the TriLib model loader: reads Wavefront OBJ (with its MTL: Kd colour, map_Kd texture) into a root GameObject
// with one child per mesh, calling back in TriLib's order (onProgress as it goes, onLoad, onMaterialsLoad) on the frame loop.
// Other formats are beyond this stand-in: they end in onError, saying so.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace TriLibCore
{
    public class AssetLoaderOptions
    {
        public bool GenerateColliders;
        public bool ReadEnabled;
    }

    public class AssetLoaderContext
    {
        public string Filename;
        public GameObject RootGameObject;
        public AssetLoaderOptions Options;
    }

    public interface IContextualizedError
    {
        Exception GetInnerException();
    }

    class ContextualizedError : Exception, IContextualizedError
    {
        public ContextualizedError(Exception inner) : base(inner.Message, inner) { }
        public Exception GetInnerException() => InnerException;
    }

    public static class AssetLoader
    {
        public static AssetLoaderOptions CreateDefaultLoaderOptions(bool generateAssetLoaderOptions = false) => new();

        public static AssetLoaderContext LoadModelFromFile(string path, Action<AssetLoaderContext> onLoad = null, Action<AssetLoaderContext> onMaterialsLoad = null,
            Action<AssetLoaderContext, float> onProgress = null, Action<IContextualizedError> onError = null, GameObject wrapperGameObject = null,
            AssetLoaderOptions assetLoaderOptions = null)
        {
            var context = new AssetLoaderContext { Filename = path, Options = assetLoaderOptions ?? new AssetLoaderOptions() };
            var main = Engine.Context;
            void Post(Action a) => main.Post(_ => a(), null);
            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    Post(() => onProgress?.Invoke(context, 0f));
                    if (!path.EndsWith(".obj", StringComparison.OrdinalIgnoreCase))
                        throw new NotSupportedException($"The stand-in loader reads only OBJ files, not {Path.GetExtension(path)}");
                    var obj = ObjFile.Read(path);
                    Post(() => onProgress?.Invoke(context, 0.5f));
                    Post(() =>
                    {
                        try { context.RootGameObject = obj.Build(Path.GetFileNameWithoutExtension(path), context.Options, wrapperGameObject); }
                        catch (Exception e) { onError?.Invoke(new ContextualizedError(e)); return; }
                        onLoad?.Invoke(context);
                        obj.ApplyMaterials(context.RootGameObject);
                        onMaterialsLoad?.Invoke(context);
                        onProgress?.Invoke(context, 1f);
                    });
                }
                catch (Exception e)
                {
                    Post(() => onError?.Invoke(new ContextualizedError(e)));
                }
            });
            return context;
        }
    }

    class ObjFile
    {
        readonly List<Vector3> v = new();
        readonly List<Vector2> vt = new();
        readonly List<(string name, string material, List<(int v, int t)[]> faces)> groups = new();
        readonly Dictionary<string, (Color color, string texture)> materials = new();
        string folder;

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        public static ObjFile Read(string path)
        {
            var obj = new ObjFile { folder = Path.GetDirectoryName(Path.GetFullPath(path)) };
            string name = Path.GetFileNameWithoutExtension(path), material = null;
            foreach (var raw in File.ReadAllLines(path))
            {
                var p = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0 || p[0].StartsWith("#")) continue;
                switch (p[0])
                {
                    case "v": obj.v.Add(new Vector3(F(p[1]), F(p[2]), F(p[3]))); break;
                    case "vt": obj.vt.Add(new Vector2(F(p[1]), F(p[2]))); break;
                    case "o": case "g": name = string.Join(" ", p.Skip(1)); obj.groups.Add((name, material, new())); break;
                    case "usemtl": material = p[1]; obj.groups.Add((name, material, new())); break;
                    case "mtllib": obj.ReadMtl(Path.Combine(obj.folder, string.Join(" ", p.Skip(1)))); break;
                    case "f":
                        if (obj.groups.Count == 0) obj.groups.Add((name, material, new()));
                        obj.groups[^1].faces.Add(p.Skip(1).Select(c => c.Split('/')).Select(c => (obj.Index(c[0], obj.v.Count), c.Length > 1 && c[1] != "" ? obj.Index(c[1], obj.vt.Count) : -1)).ToArray());
                        break;
                }
            }
            if (obj.v.Count == 0) throw new InvalidDataException("no vertices in " + path);
            return obj;
        }

        int Index(string s, int count) { int i = int.Parse(s, CultureInfo.InvariantCulture); return i < 0 ? count + i : i - 1; }

        void ReadMtl(string path)
        {
            if (!File.Exists(path)) return;
            string current = null;
            foreach (var raw in File.ReadAllLines(path))
            {
                var p = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (p.Length < 2) continue;
                if (p[0] == "newmtl") materials[current = p[1]] = (Color.white, null);
                else if (p[0] == "Kd" && current != null) materials[current] = (new Color(F(p[1]), F(p[2]), F(p[3])), materials[current].texture);
                else if (p[0] == "map_Kd" && current != null) materials[current] = (materials[current].color, Path.Combine(folder, p[^1]));
            }
        }

        public GameObject Build(string name, AssetLoaderOptions options, GameObject wrapper)
        {
            var root = new GameObject(name);
            if (wrapper != null) root.transform.SetParent(wrapper.transform, false);
            foreach (var (groupName, material, faces) in groups.Where(g => g.faces.Count > 0))
            {
                var verts = new List<Vector3>(); var uvs = new List<Vector2>(); var tris = new List<int>();
                var seen = new Dictionary<(int, int), int>();
                foreach (var face in faces)
                {
                    var idx = face.Select(c => seen.TryGetValue(c, out var i) ? i : seen[c] = Add(c)).ToArray();
                    for (int k = 1; k + 1 < idx.Length; k++) tris.AddRange(new[] { idx[0], idx[k], idx[k + 1] });
                }
                int Add((int v, int t) c) { verts.Add(v[c.v]); uvs.Add(c.t >= 0 ? vt[c.t] : Vector2.zero); return verts.Count - 1; }
                var mesh = new Mesh { name = groupName, vertices = verts.ToArray(), uv = uvs.ToArray(), triangles = tris.ToArray() };
                var child = new GameObject(groupName);
                child.transform.SetParent(root.transform, false);
                child.AddComponent<MeshFilter>().sharedMesh = mesh;
                child.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = material ?? "Default" };
                if (options.GenerateColliders) child.AddComponent<MeshCollider>().sharedMesh = mesh;
            }
            return root;
        }

        public void ApplyMaterials(GameObject root)
        {
            foreach (var r in root.GetComponentsInChildren<MeshRenderer>(true))
            {
                if (!materials.TryGetValue(r.sharedMaterial.name, out var m)) continue;
                r.sharedMaterial.color = m.color;
                if (m.texture == null || !File.Exists(m.texture)) continue;
                var tex = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(m.texture) };
                if (tex.LoadImage(File.ReadAllBytes(m.texture))) r.sharedMaterial.mainTexture = tex;
            }
        }
    }
}

namespace TriLibCore.Samples
{
    /// <summary>Present because the app's files import this namespace.</summary>
    public static class Samples { }
}
