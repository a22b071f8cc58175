/*
 * Runs the program's entry point in-process with console output captured, then checks the printed
 * status line and the JSON point file, for valid and rejected input.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace XingDiSCX.Tests
{
    public class ProgramTests
    {
        /// <summary>Runs the program's Main as the runtime does and returns what it printed.</summary>
        static string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Main's string array goes in as the single element of the argument array; the
                // finally block restores the console even if Main throws.
                typeof(DtoLinePoint).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void WritesTheLineOfPositionThroughTheExpectedPoint()
        {
            string file = Path.GetTempFileName();
            // Starting from invalid JSON means the deserialization below succeeds only if the
            // program rewrote the file.
            File.WriteAllText(file, "[stale");

            string printed = Run(file, "21082000", "36515095.125", "0", "70", "35", "55", "25", "60", "30", "-1389.714", "0", "30", "60");

            Assert.Equal("0 " + Environment.NewLine, printed);
            List<DtoLinePoint> line = JsonConvert.DeserializeObject<List<DtoLinePoint>>(File.ReadAllText(file));
            File.Delete(file);
            Assert.Contains(line, p => Math.Abs(p.Lon - 65) < 0.01 && Math.Abs(p.Lat - 40) < 0.01);
            Assert.All(line, p => Assert.True(p.Lon >= 30 && p.Lon <= 85 && p.Lat >= 0 && p.Lat <= 60));
        }

        [Fact]
        public void RejectsAWrongCountOrAValueThatIsNotANumber()
        {
            // A fresh, not-yet-existing path lets the check below show that nothing was written on
            // rejection.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            Assert.Equal("1 参数个数错误!" + Environment.NewLine, Run(file, "1", "2"));
            Assert.False(File.Exists(file));

            // Taking the message from the runtime keeps the expected text right under any culture.
            string message = Assert.Throws<FormatException>(() => Convert.ToDouble("x")).Message;
            Assert.Equal("1 \"" + message + "\"" + Environment.NewLine,
                Run(file, "x", "0", "0", "70", "35", "55", "25", "60", "30", "0", "0", "30", "60"));
        }
    }
}
