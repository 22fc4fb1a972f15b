/*
 * Checks how SyraTixPanel.GetDBProgramFolder reads Path from the native and the Wow6432Node
 * SyraTix\Init keys under HKEY_LOCAL_MACHINE, and the interchange path that
 * ProjectUtils.GetInterchangePath builds from a document's UniqueId. The registry is redirected to
 * a fresh temporary folder, and each test starts with neither key present.
 */
namespace RevitAddIn.Tests
{
    using System;
    using System.IO;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Analysis;
    using Microsoft.Win32;
    using Xunit;

    public class SyraTixTests
    {
        private const string NativeKey = @"Software\SyraTix\Init";
        private const string RedirectedKey = @"Software\Wow6432Node\SyraTix\Init";

        static SyraTixTests()
        {
            // Mono keeps the registry in files under this folder.
            string registry = Path.Combine(Path.GetTempPath(), "SyraTixTests-" + Guid.NewGuid().ToString("N"));
            // The static constructor runs before the first instance constructor, so this variable
            // is set before any test touches Registry.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
        }

        public SyraTixTests()
        {
            // xUnit creates a new instance for each test, so this clears the keys left by the
            // previous test; false keeps a missing tree from throwing.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\SyraTix", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Wow6432Node\SyraTix", false);
        }

        [Fact]
        public void ProgramFolderIsReadFromTheNativeKeyFirst()
        {
            Registry.LocalMachine.CreateSubKey(NativeKey).SetValue("Path", @"C:\SyraTix");
            Registry.LocalMachine.CreateSubKey(RedirectedKey).SetValue("Path", @"C:\SyraTix32");

            Assert.Equal(@"C:\SyraTix", SyraTixPanel.GetDBProgramFolder());
        }

        [Fact]
        public void ProgramFolderFallsBackToTheRedirectedKey()
        {
            Registry.LocalMachine.CreateSubKey(RedirectedKey).SetValue("Path", @"C:\SyraTix32");

            Assert.Equal(@"C:\SyraTix32", SyraTixPanel.GetDBProgramFolder());
        }

        [Fact]
        public void ProgramFolderThrowsWhenSyraTixIsNotInstalled()
        {
            Exception ex = Assert.Throws<Exception>(() => SyraTixPanel.GetDBProgramFolder());

            Assert.Contains("has not been installed", ex.Message);
        }

        [Fact]
        public void ProgramFolderIsNullWhenTheKeyHasNoPath()
        {
            // The native key exists but has no Path value, and the test expects null rather than
            // the redirected value, so the native key's presence alone decides which key is read.
            Registry.LocalMachine.CreateSubKey(NativeKey).Dispose();
            Registry.LocalMachine.CreateSubKey(RedirectedKey).SetValue("Path", @"C:\SyraTix32");

            Assert.Null(SyraTixPanel.GetDBProgramFolder());
        }

        [Fact]
        public void InterchangePathIsBesideTheTempFolderAndKeyedByTheProjectId()
        {
            Document doc = new Document("project-1", false, new EnergyDataSettings());

            Assert.Equal(Path.GetTempPath() + @"..\SyraTix\Revit\project-1", ProjectUtils.GetInterchangePath(doc));
        }
    }
}
