// Stand-in for UnityEngine's Renderer, MeshRenderer, SpriteRenderer and MeshFilter (the Unity engine is not
// part of this project): what a renderer draws with (materials, property block, sorting, sprite, mesh);
// nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        [SerializeField]
        Material[] m_Materials = new Material[0];

        [SerializeField]
        string m_SortingLayerName = "Default";

        [SerializeField]
        int m_SortingOrder;

        // Materials this renderer copied for itself through material; they are not copied again.
        [NonSerialized]
        List<Material> m_OwnMaterials;

        [NonSerialized]
        MaterialPropertyBlock m_PropertyBlock;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>
        /// This renderer's own copy of its first material: made from the shared one on first use, so
        /// changing it changes this renderer only.
        /// </summary>
        public Material material
        {
            get
            {
                Material shared = sharedMaterial;
                if (shared == null)
                {
                    return null;
                }
                if (m_OwnMaterials != null && m_OwnMaterials.Contains(shared))
                {
                    return shared;
                }
                Material copy = new Material(shared);
                copy.name = shared.name + " (Instance)";
                Own(copy);
                sharedMaterial = copy;
                return copy;
            }
            set
            {
                Own(value);
                sharedMaterial = value;
            }
        }

        void Own(Material m)
        {
            if (m == null)
            {
                return;
            }
            if (m_OwnMaterials == null)
            {
                m_OwnMaterials = new List<Material>();
            }
            m_OwnMaterials.Add(m);
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>Copies this renderer's per-renderer values into dest (empty when none were set).</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.CopyFrom(m_PropertyBlock != null ? m_PropertyBlock : new MaterialPropertyBlock());
        }

        /// <summary>Keeps a copy of the block's values for this renderer; null clears them.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                m_PropertyBlock = null;
                return;
            }
            m_PropertyBlock = new MaterialPropertyBlock();
            m_PropertyBlock.CopyFrom(properties);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField]
        Sprite m_Sprite;

        [SerializeField]
        Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField]
        Mesh m_Mesh;

        // Set once mesh has given this filter a mesh of its own.
        [NonSerialized]
        Mesh m_OwnMesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        /// <summary>
        /// This filter's own mesh: a copy of the shared mesh made on first use, or a new empty mesh when
        /// there is none.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && m_Mesh == m_OwnMesh)
                {
                    return m_Mesh;
                }
                Mesh own;
                if (m_Mesh == null)
                {
                    own = new Mesh();
                }
                else
                {
                    own = Object.Instantiate(m_Mesh);
                    own.name = m_Mesh.name + " Instance";
                }
                m_OwnMesh = own;
                m_Mesh = own;
                return own;
            }
            set
            {
                m_OwnMesh = value;
                m_Mesh = value;
            }
        }
    }
}
