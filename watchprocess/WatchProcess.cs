using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace RM2MP3 {
    
    
    /// <summary>
    /// WatchProcess: runs ffmpeg with the command line that Window1 writes to ffmpegargs.txt and
    /// writes its progress, as a fraction of the input's length, to per.txt until ffmpeg exits; it
    /// ends with ffmpeg's exit code.
    /// </summary>
    public static class WatchProcess {
        
        public static int Main() {
            string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Soltedor";
            StreamReader reader = new StreamReader(dataFolder + "\\ffmpegargs.txt");
            string args = reader.ReadLine();
            reader.Close();
            Process ffmpeg = new Process();
            ffmpeg.StartInfo.FileName = "ffmpeg";
            ffmpeg.StartInfo.Arguments = args;
            ffmpeg.StartInfo.UseShellExecute = false;
            ffmpeg.StartInfo.CreateNoWindow = true;
            ffmpeg.StartInfo.RedirectStandardError = true;
            ffmpeg.Start();
            double duration = 0d;
            StringBuilder line = new StringBuilder();
            int c;
            // ffmpeg ends its progress lines with \r and its other lines with \n.
            while ((c = ffmpeg.StandardError.Read()) != -1) {
                if (c != '\r' && c != '\n') {
                    line.Append((char)c);
                    continue;
                }
                string text = line.ToString();
                double seconds = Seconds(text, "Duration: ");
                if (seconds > 0d) {
                    duration = seconds;
                }
                seconds = Seconds(text, "time=");
                if (seconds >= 0d && duration > 0d) {
                    try {
                        // Written in this machine's number format, which Window1's double.Parse reads.
                        File.WriteAllText(dataFolder + "\\per.txt", (seconds / duration).ToString());
                    } catch (IOException) {
                        // Window1 is reading the file: the next progress line writes it again.
                    }
                }
                line.Length = 0;
            }
            ffmpeg.WaitForExit();
            return ffmpeg.ExitCode;
        }
        
        // The seconds in "hh:mm:ss.xx" after the name in the line, or -1 where there are none.
        private static double Seconds(string line, string name) {
            Match match = Regex.Match(line, name + @"(\d+):(\d+):(\d+(\.\d+)?)");
            if (!match.Success) {
                return -1d;
            }
            return int.Parse(match.Groups[1].Value) * 3600 + int.Parse(match.Groups[2].Value) * 60
                + double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
        }
    }
}
