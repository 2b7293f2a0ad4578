// Stand-in for UnityEngine's Camera (the Unity engine is not part of this project): a camera holds its
// settings and command buffers; nothing is rendered.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        [SerializeField]
        float m_Depth;

        [SerializeField]
        float m_FieldOfView = 60f;

        // 1 is Skybox, Unity's default for a new camera.
        [SerializeField]
        CameraClearFlags m_ClearFlags = (CameraClearFlags)1;

        [SerializeField]
        RenderTexture m_TargetTexture;

        // Command buffers are added at run time and are not part of a copy made by Instantiate.
        [NonSerialized]
        List<KeyValuePair<CameraEvent, CommandBuffer>> m_CommandBuffers;

        public float depth
        {
            get { return m_Depth; }
            set { m_Depth = value; }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public float orthographicSize { get; set; } = 5f;

        public CameraClearFlags clearFlags
        {
            get { return m_ClearFlags; }
            set { m_ClearFlags = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        /// <summary>The width the camera renders at: its target texture's, else the screen's.</summary>
        public int pixelWidth
        {
            get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; }
        }

        List<KeyValuePair<CameraEvent, CommandBuffer>> CommandBuffers
        {
            get
            {
                if (m_CommandBuffers == null)
                {
                    m_CommandBuffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();
                }
                return m_CommandBuffers;
            }
        }

        public int commandBufferCount
        {
            get { return CommandBuffers.Count; }
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            CommandBuffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            CommandBuffers.RemoveAll(p => p.Key == evt && p.Value == buffer);
        }
    }
}
