/*
 * Checks that PortInfo.getPortInfo reads port names from an entity's header file found in the
 * project folder named in PATH.ini. It also checks that the result is null for ROOT, which has a
 * child relation, and that a missing header throws.
 */
using System.IO;
using SES;
using Xunit;

namespace NewSES_Editor_WPF.Tests
{
    public class PortInfoTests : TreeTestBase
    {
        [Fact]
        public void GetPortInfoReadsThePortsOfAnAtomicEntityFromTheProjectPath()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string cwd = Directory.GetCurrentDirectory();
            // PATH.ini is written through the relative path "./PATH.ini", so the current directory
            // is switched to the temp folder first and switched back in finally.
            Directory.SetCurrentDirectory(folder);
            try
            {
                Assert.NotEqual(0, C_INIF.WritePrivateProfileString("ProjectPath", "PATH", folder, "./PATH.ini"));
                // Only the PORT declarations count: "PORT\tinput;" and " PORT *output ;" give
                // input and output, while the comment, "int PORTS;" and the blank line give
                // nothing.
                File.WriteAllLines(Path.Combine(folder, "sensor.m.h"), new[]
                {
                    "// ports",
                    "PORT\tinput;",
                    "int PORTS;",
                    "",
                    " PORT *output ;",
                });
                Entity root = makeEntity("ROOT");
                Relation relation = makeRelation(root, RelType.DECOMPOSITION);
                Entity sensor = makeEntity(relation, "sensor");

                Assert.Equal(new[] { "input", "output" }, PortInfo.getPortInfo(sensor));
                Assert.Null(PortInfo.getPortInfo(root));
                // No MOTOR header exists in the folder, so reading its ports throws
                // FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => PortInfo.getPortInfo(makeEntity(relation, "MOTOR")));
            }
            finally
            {
                // The working directory is restored before the delete, so the folder is no longer
                // in use when it is removed.
                Directory.SetCurrentDirectory(cwd);
                Directory.Delete(folder, true);
            }
        }
    }
}
