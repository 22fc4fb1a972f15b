/*
 * Supplies the assembly version, and its wildcard lets the compiler generate the build and
 * revision numbers.
 */
using System;

[assembly: System.Reflection.AssemblyVersion(Version.VersionString)]

internal static class Version
{
    public const string VersionString = "5.0.*";
}
