// Stand-in for the vendor's Android environment SDK (Java class com.zenvalor.environment.EnvironmentManager),
// reached through the Android bridge stand-in. Its nickname review, which the player creation page asks
// once the vendor SDK has signed in, accepts every name (code 200): there is no review service here, and
// the game's own ban list still checks the name.
namespace com.zenvalor.environment
{
    public static class EnvironmentManager
    {
        public static string reviewNickname(string nickname)
        {
            return "{\"code\":200,\"message\":\"\"}";
        }
    }
}
