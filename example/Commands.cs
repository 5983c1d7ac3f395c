// The host's part: typed commands, one a line, read until end of input.
using System.IO;

namespace GameHost
{
    public static class Commands
    {
        public static void Run(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
            }
        }
    }
}
