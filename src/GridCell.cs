/*
 * When told it overlaps a model, samples the texture colour at the UV of the mesh vertex closest
 * to this cell. It then clones itself under the "Blocks" root as an OverlapBlock that carries that
 * colour and the scanner. Each texture is made readable by drawing it into a render texture and
 * reading it back. The readable copy is cached in a static dictionary shared by every cell, which
 * GridCellScanner clears when a scan ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GridCell : MonoBehaviour
{
    GridCellScanner gridCellScanner;

    public static Dictionary<Texture2D, Texture2D> textureCache = new();

    public void SetScanner(GridCellScanner scanner)
    {
        gridCellScanner = scanner;
    }

    public void OnOverlap(GameObject overlapObject)
    {
        // This is the closest point on the collider's axis-aligned bounds, not on the mesh
        // surface. If the cell's position is inside the bounds, that position is returned as is.
        Vector3 overlapPos = overlapObject.GetComponent<Collider>().ClosestPointOnBounds(transform.position);
        // Mesh vertices are in the model's local space, so the point is converted into that space
        // before the search.
        Vector3 position = overlapObject.transform.InverseTransformPoint(overlapPos);

        // The model must carry a MeshCollider with a mesh whose vertices and uv can be read;
        // ModelImportManager imports with generated colliders and ReadEnabled for this.
        Mesh mesh = overlapObject.GetComponent<MeshCollider>().sharedMesh;
        int closestIndex = FindClosestVertexIndex(mesh, position);
        // The colour comes from the UV of the nearest vertex only, with no interpolation across
        // the triangle.
        Vector2 uv = mesh.uv[closestIndex];

        Texture2D texture;
        if (overlapObject.TryGetComponent<MeshRenderer>(out var meshRenderer))
        {
            // A main texture that is not a Texture2D becomes null through the 'as' cast.
            texture = DuplicateTexture(meshRenderer.sharedMaterial.mainTexture as Texture2D);
        }
        else if (overlapObject.TryGetComponent<SkinnedMeshRenderer>(out var skinnedMeshRenderer))
        {
            texture = DuplicateTexture(skinnedMeshRenderer.sharedMaterial.mainTexture as Texture2D);
        }
        else
        {
            // The exception ends OnOverlap, so no block is created for this cell.
            throw new Exception("MeshRenderer or SkinnedMeshRenderer not found");
        }

        // UV 0..1 is scaled to pixels, e.g. uv.x = 0.5 on a 1024-wide texture gives x = 512.
        // GetPixel handles a coordinate at or past the edge according to the copy's wrap mode.
        int x = Mathf.FloorToInt(uv.x * texture.width);
        int y = Mathf.FloorToInt(uv.y * texture.height);
        Color pixel = texture.GetPixel(x, y);

        // GameObject.Find returns null when no such object exists, so the first overlap creates
        // the shared root.
        var blocks = GameObject.Find("Blocks") ?? new GameObject("Blocks");
        // The clone copies every component of the cell and keeps the cell's local position and
        // scale, now relative to Blocks. The GridCell on the copy is removed at the end of the
        // frame, so the block stops acting as a cell.
        var overlapBlock = Instantiate(gameObject, blocks.transform).AddComponent<OverlapBlock>();
        Destroy(overlapBlock.GetComponent<GridCell>());
        overlapBlock.gridCellScanner = gridCellScanner;
        overlapBlock.extractedColor = pixel;
    }

    /// <summary>
    /// A linear search over all vertices for each overlap. A strict &lt; keeps the lowest index on
    /// ties, and an empty mesh returns 0.
    /// </summary>
    int FindClosestVertexIndex(Mesh mesh, Vector3 targetPosition)
    {
        int closestIndex = 0;
        float closestDistance = Mathf.Infinity;

        Vector3[] vertices = mesh.vertices;
        for (int i = 0; i < vertices.Length; i++)
        {
            float distance = Vector3.Distance(targetPosition, vertices[i]);
            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestIndex = i;
            }
        }

        return closestIndex;
    }

    Texture2D DuplicateTexture(Texture2D source)
    {
        // The cache is keyed by the texture itself, so two textures with the same name keep their
        // own entries.
        if (textureCache.TryGetValue(source, out var result))
        {
            return result;
        }

        // Blit copies on the GPU, so the source does not need to be CPU-readable. The linear
        // read/write setting avoids an sRGB conversion in the temporary texture.
        RenderTexture renderTex = RenderTexture.GetTemporary(
                    source.width,
                    source.height,
                    0,
                    RenderTextureFormat.ARGBHalf,
                    RenderTextureReadWrite.Linear);

        Graphics.Blit(source, renderTex);
        // The previously active render texture is put back afterwards, so other rendering that
        // relies on it is not affected.
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTex;
        Texture2D readableTexture = new Texture2D(source.width, source.height);
        readableTexture.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
        readableTexture.Apply();
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(renderTex);

        // Entries stay until GridCellScanner clears the cache at the end of a scan.
        textureCache.Add(source, readableTexture);
        return readableTexture;
    }
}
