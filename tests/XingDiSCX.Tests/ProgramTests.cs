using System;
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
                typeof(DtoLinePoint).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void RejectsAWrongCountOrAValueThatIsNotANumber()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            Assert.Equal("1 参数个数错误!" + Environment.NewLine, Run(file, "1", "2"));
            Assert.False(File.Exists(file));

            string message = Assert.Throws<FormatException>(() => Convert.ToDouble("x")).Message;
            Assert.Equal("1 \"" + message + "\"" + Environment.NewLine,
                Run(file, "x", "0", "0", "70", "35", "55", "25", "60", "30", "0", "0", "30", "60"));
        }
    }
}
