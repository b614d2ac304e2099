/*
 * Triangles builds and caches point-grid meshes for a grid of totalWidth by totalHeight cells, one
 * zero-area triangle per cell, split so that no mesh holds more than a fixed number of triangles.
 * GetMeshes reuses the static cached array while the cell count is unchanged and every mesh still
 * exists, and otherwise builds new meshes through GetMesh; Cleanup destroys them. Twirl and Vortex
 * are camera effects that pass their radius, angle and center to ImageEffects.RenderDistortion
 * together with the inherited material.
 */
using System;
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    internal class Triangles
    {
        /// <summary>
        /// Cell count the cached meshes were built for; GetMeshes compares against it to decide
        /// whether to reuse them.
        /// </summary>
        private static int currentTris;

        private static Mesh[] meshes = null;

        private static bool HasMeshes()
        {
            if (meshes == null)
            {
                return false;
            }

            for (int i = 0; i < meshes.Length; i++)
            {
                // Unity compares destroyed objects equal to null, so a mesh destroyed elsewhere
                // also forces a rebuild.
                if (null == meshes[i])
                {
                    return false;
                }
            }

            return true;
        }

        private static void Cleanup()
        {
            if (meshes == null)
            {
                return;
            }

            for (int i = 0; i < meshes.Length; i++)
            {
                if (null != meshes[i])
                {
                    UnityEngine.Object.DestroyImmediate(meshes[i]);
                    meshes[i] = null;
                }
            }

            // Clearing the array makes HasMeshes return false, so the next GetMeshes builds fresh
            // meshes.
            meshes = null;
        }

        private static Mesh[] GetMeshes(int totalWidth, int totalHeight)
        {
            if (HasMeshes() && currentTris == totalWidth*totalHeight)
            {
                return meshes;
            }

            // 21666 triangles at three vertices each gives 64998 vertices per mesh.
            int maxTrisPerMesh = 21666;
            int totalTris = totalWidth*totalHeight;

            currentTris = totalTris;
            // Example: 1920x1080 gives 2073600 cells, and 2073600/21666 is about 95.7, so 96
            // meshes, the last holding 2073600 - 95*21666 = 15330 triangles.
            int meshCount = Mathf.CeilToInt(1.0f*totalTris/(1.0f*maxTrisPerMesh));
            meshes = new Mesh[meshCount];

            int tris = 0;
            int i = 0;

            // start by building all our meshes
            while (tris < totalTris)
            {
                int trisForMesh = Mathf.FloorToInt(Mathf.Clamp(totalTris - tris, 0, maxTrisPerMesh));

                meshes[i] = GetMesh(trisForMesh, tris, totalWidth, totalHeight);

                i++;
                // Advancing by the full maximum pushes tris past totalTris after the last, shorter
                // mesh, which ends the loop.
                tris += maxTrisPerMesh;
            }

            return meshes;
        }

        private static Mesh GetMesh(int triCount, int triOffset, int totalWidth, int totalHeight)
        {
            Mesh mesh = new Mesh();
            // DontSave keeps the mesh out of saved scenes and alive across scene loads, so it has
            // to be destroyed explicitly, as Cleanup does.
            mesh.hideFlags = HideFlags.DontSave;

            Vector3[] vertices = new Vector3[triCount*3];
            Vector2[] uvs = new Vector2[triCount*3];
            Vector2[] uvs2 = new Vector2[triCount*3];
            int[] triangles = new int[triCount*3];

            for (int i = 0; i < triCount; i++)
            {
                int triIndex = i*3;
                int vIndex = triOffset + i;

                // Column is vIndex % totalWidth and row is vIndex / totalWidth, each scaled to
                // 0..1; with width 4 and height 2, vIndex 5 gives x 0.25 and y 0.5.
                float x = Mathf.Floor(vIndex%totalWidth)/(totalWidth);
                float y = Mathf.Floor(vIndex/totalWidth)/(totalHeight);

                // Maps 0..1 to -1..1; all three corners share this position, so they differ only
                // in uv, while uv2 carries the cell position.
                Vector3 v = new Vector3(x*2.0f - 1.0f, y*2.0f - 1.0f, 1.0f);
                vertices[triIndex + 0] = v;
                vertices[triIndex + 1] = v;
                vertices[triIndex + 2] = v;

                uvs[triIndex + 0] = new Vector2(0.0f, 0.0f);
                uvs[triIndex + 1] = new Vector2(1.0f, 0.0f);
                uvs[triIndex + 2] = new Vector2(0.0f, 1.0f);

                uvs2[triIndex + 0] = new Vector2(x, y);
                uvs2[triIndex + 1] = new Vector2(x, y);
                uvs2[triIndex + 2] = new Vector2(x, y);

                // Indices are sequential because no vertex is shared between triangles.
                triangles[triIndex + 0] = triIndex + 0;
                triangles[triIndex + 1] = triIndex + 1;
                triangles[triIndex + 2] = triIndex + 2;
            }

            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.uv = uvs;
            mesh.uv2 = uvs2;
            return mesh;
        }
    }

    [AddComponentMenu("Image Effects/Displacement/Twirl")]
    [ExecuteInEditMode]
    public class Twirl : ImageEffectBase
    {
        // Twirl radius
        public Vector2 radius = new Vector2(0.3F, 0.3F);
        public float angle = 50;
        public Vector2 center = new Vector2(0.5F, 0.5F);

        // Called by camera to apply image effect
        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            ImageEffects.RenderDistortion(material, source, destination, angle, center, radius);
        }
    }

    [AddComponentMenu("Image Effects/Displacement/Vortex")]
    [ExecuteInEditMode]
    public class Vortex : ImageEffectBase
    {
        /// <summary>
        /// Same fields and call as Twirl, but with a default radius of 0.4 instead of 0.3; the
        /// distortion produced depends on the material's shader.
        /// </summary>
        public Vector2 radius = new Vector2(0.4F, 0.4F);
        public float angle = 50;
        public Vector2 center = new Vector2(0.5F, 0.5F);

        // Called by camera to apply image effect
        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            ImageEffects.RenderDistortion(material, source, destination, angle, center, radius);
        }
    }
}
