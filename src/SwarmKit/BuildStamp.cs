/*
 * Holds the fixed version text for this SwarmKit build.
 */
namespace SwarmKit
{
    internal static class BuildStamp
    {
        public const string Version = "1.0.0";
    }
}
