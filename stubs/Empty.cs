// Namespaces the game imports and uses nothing from: SimpleJSON, Facebook.MiniJSON and
// UnityEngine.SocialPlatforms.GameCenter (a type makes a namespace importable from another assembly).
namespace SimpleJSON { internal static class Namespace { } }
namespace Facebook.MiniJSON { internal static class Namespace { } }
namespace UnityEngine.SocialPlatforms.GameCenter { internal static class Namespace { } }
