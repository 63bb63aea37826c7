/*
 * Runs the convert helper end to end, with each test using a fresh temporary folder. Convert
 * writes the argument file and empties the progress file, starts the helper, waits for it and
 * returns the progress text. The tests check that text against the helper's exit code and output
 * file.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace RM2MP3.Tests {
    
    
    /// <summary>
    /// The Convert job: the command line that Window1.buttonConvert_Click writes, run by the
    /// helper watchprocess.exe, with AppData (XDG_CONFIG_HOME under Mono) in a temporary folder.
    /// </summary>
    public class ConvertTests : IDisposable {
        
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own random folder, and
        /// Dispose removes it.
        /// </summary>
        private string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        
        private int helperExitCode;
        
        public ConvertTests() {
            Directory.CreateDirectory(this.folder);
        }
        
        [Fact]
        public void RealMediaBecomesAnMp3AndProgressReachesTheEnd() {
            string input = Path.Combine(this.folder, "in.rm");
            // Makes a five-second sine input, and ffmpeg picks the RealMedia container from the
            // .rm extension.
            this.Run("ffmpeg", "-v quiet -f lavfi -i sine=duration=5 -c:a ac3 \"" + input + "\"");
            string progress = this.Convert(input);
            Assert.Equal(0, this.helperExitCode);
            Assert.True(File.Exists(Path.Combine(this.folder, "out.mp3")));
            // For a five-second input, per.txt should hold a fraction near 1; for example, 0.99
            // falls inside the 0.95 to 1.05 range.
            Assert.InRange(double.Parse(progress), 0.95d, 1.05d);
        }
        
        [Fact]
        public void InputThatIsNotMediaEndsTheHelperWithAnErrorAndNoProgress() {
            string input = Path.Combine(this.folder, "in.rm");
            File.WriteAllText(input, "not media");
            string progress = this.Convert(input);
            Assert.NotEqual(0, this.helperExitCode);
            double number;
            Assert.False(double.TryParse(progress, out number));
        }
        
        // Writes ffmpegargs.txt and empties per.txt as Window1 does, starts the helper from the
        // startup folder as Window1 does, and returns per.txt once the helper has ended.
        private string Convert(string input) {
            // Pointing XDG_CONFIG_HOME at the test folder makes ApplicationData resolve inside it
            // under Mono.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", this.folder);
            string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Soltedor";
            Directory.CreateDirectory(dataFolder);
            File.WriteAllText(dataFolder + "\\ffmpegargs.txt", "-i \"" + input + "\" -ab 160k -y \"" + Path.Combine(this.folder, "out.mp3") + "\"\n");
            File.WriteAllText(dataFolder + "\\per.txt", "");
            // This lets the relative name watchprocess.exe be found in the test output folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            this.helperExitCode = this.Run("watchprocess.exe", null);
            return File.ReadAllText(dataFolder + "\\per.txt");
        }
        
        private int Run(string fileName, string arguments) {
            Process process = new Process();
            process.StartInfo.FileName = fileName;
            process.StartInfo.Arguments = arguments;
            process.Start();
            // A helper or ffmpeg run that lasts longer than 60 seconds fails the test instead of
            // hanging it.
            Assert.True(process.WaitForExit(60000));
            return process.ExitCode;
        }
        
        public void Dispose() {
            Directory.Delete(this.folder, true);
        }
    }
}
