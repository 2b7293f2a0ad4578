// Stand-in for UnityEngine's Mesh and CombineInstance (Unity engine is not part of this project): vertex
// and triangle lists, and combining several meshes into one.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct CombineInstance
    {
        public Mesh mesh { get; set; }

        /// <summary>The matrix applied to the mesh's vertices when combining.</summary>
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];

        /// <summary>A copy of the vertex positions; setting it replaces them.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        /// <summary>A copy of the triangle list (three vertex indices per triangle); setting it replaces it.</summary>
        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        /// <summary>Replaces this mesh's vertices and triangles with those of all the instances, each
        /// instance's vertices moved by its matrix when useMatrices is true. Triangles keep pointing at
        /// their own vertices. Instances without a mesh are skipped with an error, as in Unity.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<int> triangles = new List<int>();
            for (int i = 0; i < combine.Length; i++)
            {
                Mesh mesh = combine[i].mesh;
                if (mesh == null)
                {
                    Debug.LogError("Combine mesh instance " + i + " is null.");
                    continue;
                }
                int offset = vertices.Count;
                Matrix4x4 m = combine[i].transform;
                foreach (Vector3 v in mesh.m_Vertices) vertices.Add(useMatrices ? m.MultiplyPoint3x4(v) : v);
                foreach (int index in mesh.m_Triangles) triangles.Add(index + offset);
            }
            m_Vertices = vertices.ToArray();
            m_Triangles = triangles.ToArray();
        }
    }
}
