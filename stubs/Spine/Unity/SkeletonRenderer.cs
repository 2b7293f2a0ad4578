// Stand-in for spine-unity's Spine.Unity.SkeletonRenderer (Spine is not part of this project): there is
// no renderer, so it holds the skeleton and its settings.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        public bool useMaskMaterial;

        public bool runOnRenderMaskedObjectCallback;

        /// <summary>The skeleton is drawn in vertexColor instead of its own colours.</summary>
        public bool overrideVertexColor;

        public Color vertexColor = Color.white;

        /// <summary>Made when the component wakes; each copy of the component gets its own.</summary>
        [NonSerialized]
        public Skeleton skeleton;

        void Awake()
        {
            Initialize();
        }

        protected virtual void Initialize()
        {
            if (skeleton == null)
            {
                skeleton = new Skeleton();
            }
        }
    }
}
