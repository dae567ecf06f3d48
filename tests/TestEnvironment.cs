using System;
using System.IO;
using DRAVEVIO.Robotics.Controllers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Arcitec.Tests
{
    /// <summary>Loads the virtual controller and its power source afresh from copies of the stubs' data.</summary>
    static class TestEnvironment
    {
        public static string Folder { get; private set; }

        public static string Load()
        {
            return Load(null, null);
        }

        /// <summary>Loads copies of controller.xml and powersource.xml, each first changed by its edit when given.</summary>
        public static string Load(Func<string, string> editController, Func<string, string> editPowerSource)
        {
            Directory.CreateDirectory("/temp");
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            Folder = Path.Combine(Path.GetTempPath(), "arcitec-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Copy(Path.Combine(baseDir, "controller.xml"), Path.Combine(Folder, "controller.xml"), editController);
            Copy(Path.Combine(baseDir, "powersource.xml"), Path.Combine(Folder, "powersource.xml"), editPowerSource);
            Controller.Load(Path.Combine(Folder, "controller.xml"));
            return Folder;
        }

        /// <summary>The local path of a file on the controller's disk.</summary>
        public static string Disk(string controllerPath)
        {
            return VirtualController.Current.LocalPath(controllerPath);
        }

        private static void Copy(string from, string to, Func<string, string> edit)
        {
            string text = File.ReadAllText(from);
            File.WriteAllText(to, edit == null ? text : edit(text));
        }
    }
}
