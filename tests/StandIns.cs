using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace RALRALIO.Tests
{
    /// <summary>
    /// Where the server stand-ins (stubs/servers/setup.sh) keep their files.
    /// </summary>
    static class StandIns
    {
        public static readonly string Dir = Environment.GetEnvironmentVariable("RALRALIO_STUBS_DIR") ?? "/var/lib/ralralio-stubs";

        public static string Folder(params string[] parts)
        {
            return Path.Combine(new[] { Dir }.Concat(parts).ToArray());
        }

        /// <summary>
        /// Waits up to ten seconds for a file in the folder that holds the text; returns its content.
        /// </summary>
        public static string FileWith(string folder, string text)
        {
            for (int i = 0; i < 100; i++)
            {
                foreach (var f in Directory.GetFiles(folder))
                {
                    var content = File.ReadAllText(f);
                    if (content.Contains(text))
                        return content;
                }
                Thread.Sleep(100);
            }
            return null;
        }
    }
}
