// Stand-in for the ASCII FBX exporter: writes an ASCII FBX 7.x file with a Model, a Geometry (Vertices, PolygonVertexIndex,
// in world space) and a Material (diffuse colour) for each mesh under the object.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace AsciiFBXExporter
{
    public static class FBXExporter
    {
        public static bool ExportGameObjAtRuntime(GameObject gameObj, string newPath)
        {
            if (gameObj == null) return false;
            string N(float f) => f.ToString("0.######", CultureInfo.InvariantCulture);
            var objects = new StringBuilder();
            var connections = new StringBuilder();
            long id = 100000;
            foreach (var filter in gameObj.GetComponentsInChildren<MeshFilter>().Where(f => f.sharedMesh != null))
            {
                long model = id++, geometry = id++, material = id++;
                var mesh = filter.sharedMesh;
                var verts = string.Join(",", mesh.vertices.Select(v => filter.transform.TransformPoint(v)).Select(v => $"{N(v.x)},{N(v.y)},{N(v.z)}"));
                var t = mesh.triangles;
                var polys = string.Join(",", Enumerable.Range(0, t.Length).Select(i => i % 3 == 2 ? -t[i] - 1 : t[i]));
                var color = filter.GetComponent<Renderer>()?.sharedMaterial?.color ?? Color.white;
                var matName = filter.GetComponent<Renderer>()?.sharedMaterial?.name ?? "Default";
                objects.Append($"\tGeometry: {geometry}, \"Geometry::{filter.name}\", \"Mesh\" {{\n\t\tVertices: *{mesh.vertices.Length * 3} {{\n\t\t\ta: {verts}\n\t\t}}\n")
                    .Append($"\t\tPolygonVertexIndex: *{t.Length} {{\n\t\t\ta: {polys}\n\t\t}}\n\t}}\n")
                    .Append($"\tModel: {model}, \"Model::{filter.name}\", \"Mesh\" {{\n\t\tVersion: 232\n\t}}\n")
                    .Append($"\tMaterial: {material}, \"Material::{matName}\", \"\" {{\n\t\tVersion: 102\n\t\tShadingModel: \"phong\"\n\t\tProperties70:  {{\n")
                    .Append($"\t\t\tP: \"DiffuseColor\", \"Color\", \"\", \"A\",{N(color.r)},{N(color.g)},{N(color.b)}\n\t\t}}\n\t}}\n");
                connections.Append($"\tC: \"OO\",{model},0\n\tC: \"OO\",{geometry},{model}\n\tC: \"OO\",{material},{model}\n");
            }
            var fbx = new StringBuilder()
                .Append("; FBX 7.3.0 project file\n\nFBXHeaderExtension:  {\n\tFBXHeaderVersion: 1003\n\tFBXVersion: 7300\n}\n\n")
                .Append("Objects:  {\n").Append(objects).Append("}\n\nConnections:  {\n").Append(connections).Append("}\n");
            try { File.WriteAllText(newPath, fbx.ToString()); }
            catch (IOException) { return false; }
            return true;
        }
    }
}
