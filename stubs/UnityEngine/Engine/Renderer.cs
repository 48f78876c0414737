// Stand-in for UnityEngine's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter): hold their materials and meshes; draw nothing.
using System;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_SharedMaterials = new Material[0];
        // Set once m_SharedMaterials are this renderer's own copies; a clone makes its own again.
        [NonSerialized]
        private Renderer m_InstancedBy;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // Nothing is drawn, so a renderer counts as seen while it is enabled on an active object.
        public bool isVisible
        {
            get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        public virtual Bounds bounds
        {
            // Gives a zero-size box at the transform's position. In Unity, a renderer's bounds
            // enclose what it draws in world space.
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
            set
            {
                if (m_SharedMaterials.Length == 0)
                {
                    m_SharedMaterials = new Material[1];
                }
                else
                {
                    m_SharedMaterials = (Material[])m_SharedMaterials.Clone();
                }
                m_SharedMaterials[0] = value;
                m_InstancedBy = null;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_SharedMaterials.Clone(); }
            set
            {
                m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
                m_InstancedBy = null;
            }
        }

        // Like Unity, the first use makes this renderer's own copies of its shared materials.
        public Material material
        {
            get
            {
                InstanceMaterials();
                return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null;
            }
            set
            {
                sharedMaterial = value;
                m_InstancedBy = this;
            }
        }

        public Material[] materials
        {
            get
            {
                InstanceMaterials();
                return (Material[])m_SharedMaterials.Clone();
            }
            set
            {
                sharedMaterials = value;
                m_InstancedBy = this;
            }
        }

        private void InstanceMaterials()
        {
            if (m_InstancedBy == this)
            {
                return;
            }
            Material[] copies = new Material[m_SharedMaterials.Length];
            for (int i = 0; i < copies.Length; i++)
            {
                Material source = m_SharedMaterials[i];
                if (source != null)
                {
                    copies[i] = new Material(source);
                    copies[i].name = source.name + " (Instance)";
                }
            }
            m_SharedMaterials = copies;
            m_InstancedBy = this;
        }
    }

    public partial class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter != null && filter.sharedMesh != null)
                {
                    return Physics.TransformBounds(transform, filter.sharedMesh.bounds);
                }
                return base.bounds;
            }
        }
    }

    public partial class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Mesh sharedMesh;
        public Bounds localBounds;

        public override Bounds bounds
        {
            get { return Physics.TransformBounds(transform, localBounds); }
        }
    }

    public partial class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    // A placeholder mesh: no vertices, only its bounds.
    public partial class Mesh : Object
    {
        public Bounds bounds;

        public Mesh()
        {
        }
    }
}
