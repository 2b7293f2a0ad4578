// Stand-in for CUDLR's Server, the in-game debug console over HTTP (CUDLR is not part of this project):
// no console server is run here, so the component never reports itself enabled.
using UnityEngine;

namespace CUDLR
{
    public class Server : MonoBehaviour
    {
        public static int Port = 55055;

        /// <summary>True while the console server is listening; never, in the stand-in.</summary>
        public static bool Enabled
        {
            get { return false; }
        }

        void Awake()
        {
            Debug.Log("CUDLR (stand-in): no console server is started (port " + Port + ")");
        }
    }
}
