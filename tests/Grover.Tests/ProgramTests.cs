using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Grover.Tests
{
    /// <summary>
    /// The program itself, started as a user starts it, on a demo folder made for the test.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Writes a content file in the form the content builder gives: the readers it names, then
        /// the asset.
        /// </summary>
        internal static void WriteXnb(string path, string[] readers, Action<BinaryWriter> asset)
        {
            var body = new MemoryStream();
            var writer = new BinaryWriter(body);
            writer.Write7BitEncodedInt(readers.Length);
            foreach (string reader in readers)
            {
                writer.Write(reader);
                writer.Write(0);
            }
            writer.Write7BitEncodedInt(0);
            writer.Write7BitEncodedInt(1);
            asset(writer);
            using (var file = new BinaryWriter(File.Create(path)))
            {
                file.Write("XNBd"u8.ToArray());
                file.Write((byte)5);
                file.Write((byte)0);
                file.Write((int)body.Length + 10);
                file.Write(body.ToArray());
            }
        }

        /// <summary>
        /// Starts the program on a folder that holds the timeline and the tests' built content.
        /// Where a sound file is named, OpenAL records what plays into it.
        /// </summary>
        internal static Process Start(string timeline, string soundFile = null)
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(folder, "Content"));
            foreach (string built in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Content"), "*.xnb"))
            {
                File.Copy(built, Path.Combine(folder, "Content", Path.GetFileName(built)));
            }
            WriteXnb(Path.Combine(folder, "Content", "timeline.xnb"), new[] { "Microsoft.Xna.Framework.Content.StringReader" }, w => w.Write(timeline));
            var start = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "Grover.dll"), folder })
            {
                RedirectStandardError = true
            };
            if (soundFile != null)
            {
                File.WriteAllText(Path.Combine(folder, "alsoft.conf"),
                    "[general]\ndrivers=wave\nchannels=mono\nsample-type=int16\n[wave]\nfile=" + soundFile + "\n");
                start.Environment.Remove("ALSOFT_DRIVERS");
                start.Environment["ALSOFT_CONF"] = Path.Combine(folder, "alsoft.conf");
            }
            return Process.Start(start);
        }

        [Fact]
        public async Task ShowEndsByItself()
        {
            using Process demo = Start("title Test\nscreen 160 120\nscene 1\neffect bgfade\nstart-color=#000000\nend-color=#ffffff\neffect fxrender");
            Task<string> errors = demo.StandardError.ReadToEndAsync();
            Assert.True(demo.WaitForExit(30000));
            Assert.Equal(0, demo.ExitCode);
            Assert.Equal("", await errors);
        }

        [Fact]
        public void BadTimelineIsReported()
        {
            using Process demo = Start("scene 1\nnot a statement");
            Assert.True(demo.WaitForExit(30000));
            string errors = demo.StandardError.ReadToEnd();
            Assert.Contains("Grover FAIL!", errors);
            Assert.Contains("line 2: not a statement", errors);
        }
    }
}
