using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace Tests
{
    /// <summary>
    /// The scripts keep static singletons and read the persistent data path once, so the whole
    /// test run shares one temporary folder, emptied before each test.
    /// </summary>
    public static class TestSetup
    {
        public static readonly string DataPath =
            Path.Combine(Path.GetTempPath(), "city-tests-" + Guid.NewGuid().ToString("N"));

        [ModuleInitializer]
        internal static void Init()
        {
            System.Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        }

        public static void FreshDataFolder()
        {
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }

            Directory.CreateDirectory(DataPath);
        }
    }
}
