// Stand-in for the Facebook SDK for Unity's FB (the SDK is not part of this project): nobody is logged in,
// and a login fails.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public class AccessToken
    {
        public string UserId { get; set; }
    }

    public interface ILoginResult
    {
        bool Cancelled { get; }
        string Error { get; }
        AccessToken AccessToken { get; }
    }

    public static class FB
    {
        class LoginResult : ILoginResult
        {
            public bool Cancelled { get; set; }
            public string Error { get; set; }
            public AccessToken AccessToken { get; set; }
        }

        /// <summary>Always false: there is no Facebook sign-in here.</summary>
        public static bool IsLoggedIn
        {
            get { return false; }
        }

        /// <summary>The login answers at once with an error: there is no Facebook sign-in here.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            UnityEngine.Debug.Log("FB (stand-in): LogInWithReadPermissions: no Facebook sign-in");
            if (callback != null)
            {
                callback(new LoginResult { Error = "no Facebook sign-in here" });
            }
        }
    }
}
