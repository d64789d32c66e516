/*
 * Stores the version number as three separate string constants: major, major build and minor
 * build.
 */
namespace VistaDB.Build
{
    internal class Settings
    {
        public const string MajorVersion = "3";
        public const string MajorBuildVersion = "3";
        public const string MinorBuildVersion = "54";
    }
}
