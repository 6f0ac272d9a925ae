using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Answers the windows that the code under test opens on the Xvfb display, as a user would, with xdotool.
    /// </summary>
    static class Desktop
    {
        public static string Xdo(string args)
        {
            var info = new ProcessStartInfo("xdotool", args) { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            using (var p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                return output.Trim();
            }
        }

        /// <summary>Waits for a visible window named name (not the one named skip) and gives its id, or null.</summary>
        public static string Window(string name, int seconds = 10, string skip = null)
        {
            for (int i = 0; i < seconds * 5; i++)
            {
                string id = Xdo("search --onlyvisible --name \"\"").Split('\n')
                    .FirstOrDefault(w => w != skip && Xdo("getwindowname " + w) == name);
                if (id != null) return id;
                Thread.Sleep(200);
            }
            return null;
        }

        /// <summary>In the background, presses Return on the window named name when it shows; true if it did.</summary>
        public static Task<bool> Confirm(string name, int seconds = 10)
        {
            return Task.Run(() =>
            {
                string id = Window(name, seconds);
                if (id != null) Xdo("key --window " + id + " Return");
                return id != null;
            });
        }
    }
}
