/*
 * Stores two full version strings as constants, which differ only in their third part (0 versus
 * 1).
 */
using System;

namespace VistaDB.Build
{
    internal class Version
    {
        public const string DevelopmentBuild = "3.3.0.54";
        public const string RegularBuild = "3.3.1.54";
    }
}
