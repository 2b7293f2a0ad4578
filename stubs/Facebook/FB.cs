// Stand-in for the Facebook SDK for Unity's FB (the SDK is not part of this project): nobody is logged in.
namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>Always false: there is no Facebook sign-in here.</summary>
        public static bool IsLoggedIn
        {
            get { return false; }
        }
    }
}
