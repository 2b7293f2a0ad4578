// Stand-in for UnityEngine's Physics2D (the Unity engine is not part of this project): only the switch
// that lets the physics step move the bodies (Rigidbody2D) or holds them.
namespace UnityEngine
{
    public static class Physics2D
    {
        /// <summary>While false, bodies keep their rotation whatever their velocity.</summary>
        public static bool autoSimulation = true;
    }
}
