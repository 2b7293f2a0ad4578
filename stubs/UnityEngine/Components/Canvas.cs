// Stand-in for UnityEngine's Canvas and CanvasGroup (the Unity engine is not part of this project): sorting
// settings and group alpha and interaction; ForceUpdateCanvases runs the UI layout at once.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        bool m_OverrideSorting;

        [SerializeField]
        string m_SortingLayerName = "Default";

        [SerializeField]
        int m_SortingOrder;

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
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

        /// <summary>Lays out the live UI now instead of at the end of the frame.</summary>
        public static void ForceUpdateCanvases()
        {
            UnityEngine.UI.LayoutPass.Run();
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        float m_Alpha = 1f;

        [SerializeField]
        bool m_Interactable = true;

        [SerializeField]
        bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp(value, 0f, 1f); }
        }

        /// <summary>When false, the Selectables under the group do not react.</summary>
        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>When false, taps pass through the objects under the group.</summary>
        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }
}
