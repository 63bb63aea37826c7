/*
 * Main window that hands an audio conversion to a separate helper program and follows its
 * progress. Clicking Convert picks an output path, checks the registry for a registration code,
 * writes the command arguments to a text file in the application-data folder, and starts the
 * helper. A 100 ms timer then polls the helper: while it runs, the fraction the helper writes to
 * the progress file drives the progress bar; once it exits, its exit code decides the message
 * shown. Resizing the window rescales the UI slider against the size recorded at load.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Microsoft.Win32;


namespace RM2MP3 {
    
    
    /// <summary>
    /// Window1
    /// </summary>
    public partial class Window1 : System.Windows.Window {
        
        private double Duration;
        
        private double OriginalWidth = 0d;
        
        private double OriginalHeight = 0d;
        
        private double WorkProgress = 0d;
        
        private bool IsRegistered = false;
        
        /// <summary>
        /// Windows Forms timer, so Tick runs on the UI thread and can touch controls directly;
        /// started per conversion and stopped when the helper exits.
        /// </summary>
        private System.Windows.Forms.Timer dTimer = new System.Windows.Forms.Timer();
        
        /// <summary>
        /// One Process object is reused, so each Convert click restarts it with the same StartInfo.
        /// </summary>
        private Process watchProcess = new Process();
        
        /// <summary>
        /// Captured at construction, before any file dialog can move the current directory.
        /// </summary>
        private string MainDirectory = Environment.CurrentDirectory;
        
        public Window1() {
            this.InitializeComponent();
        }
        
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Any other running process with this executable's name closes this window.
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1) {
                this.Close();
            }
            this.OriginalWidth = this.ActualWidth;
            this.OriginalHeight = this.ActualHeight;
            Console.WriteLine(this.OriginalWidth.ToString() + this.OriginalHeight.ToString());
            this.dTimer.Interval = 100;
            this.dTimer.Tick += this.dTimer_Tick;
            // Maximizing after the original size is stored lets SizeChanged compute a scale
            // instead of bailing out.
            this.WindowState = WindowState.Maximized;
        }
        
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
            Console.WriteLine(this.Width + " " + this.Height + " " + DateTime.Now.ToString());
            Console.WriteLine(this.ActualWidth);
            // Until Window_Loaded records a size, both are zero and the ratios below would divide
            // by zero.
            if (this.OriginalWidth == 0d || this.OriginalHeight == 0d) {
                return;
            }
            // The scale follows the limiting side: from 800x600, a 1600x900 window is wider in
            // ratio, so height gives 900/600 = 1.5; a 1000x1000 window is narrower, so width gives
            // 1000/800 = 1.25.
            if (this.ActualWidth / this.ActualHeight >= this.OriginalWidth / this.OriginalHeight) {
                this.uiScaleSlider.Value = this.ActualHeight / this.OriginalHeight;
            } else {
                this.uiScaleSlider.Value = this.ActualWidth / this.OriginalWidth;
            }
        }
        
        private void buttonOpen_Click(object sender, RoutedEventArgs e) {
            Console.WriteLine(this.Width);
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "RealMedia files (*.rm;*.ram;*.ra;*.rmvb)|*.rm;*.ram;*.ra;*.rmvb|All Files|*.*";
            dialog.ShowDialog();
            // An empty FileName means the dialog was cancelled.
            if (dialog.FileName == "") {
                return;
            }
            this.textBox1.Text = dialog.FileName;
            this.buttonConvert.IsEnabled = true;
        }
        
        private void buttonConvert_Click(object sender, RoutedEventArgs e) {
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.Filter = "MP3 files (*.mp3)|*.mp3";
            dialog.ShowDialog();
            if (dialog.FileName == "") {
                return;
            }
            string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Soltedor";
            if (!Directory.Exists(dataFolder)) {
                Directory.CreateDirectory(dataFolder);
            }
            string limitArgs = "";
            RegistryKey localMachine = Registry.LocalMachine;
            // The key is tried under the native path first, then under the 32-bit registry view.
            RegistryKey key = localMachine.OpenSubKey("Software\\DRALAVEL Technologies\\Soltedor RM to MP3 Converter");
            if (key == null) {
                key = localMachine.OpenSubKey("Software\\Wow6432Node\\DRALAVEL Technologies\\Soltedor RM to MP3 Converter");
            }
            object code = null;
            if (key != null) {
                code = key.GetValue("Code");
            }
            // Without a code value, the output is capped at 180 seconds, the three minutes
            // reported after conversion.
            if (code == null) {
                limitArgs = "-t 180 ";
                this.IsRegistered = false;
            } else {
                this.IsRegistered = true;
            }
            if (key != null) {
                key.Close();
            }
            // The argument file is recreated empty and rewritten, so the helper only sees this
            // conversion's arguments.
            File.Delete(dataFolder + "\\ffmpegargs.txt");
            File.Create(dataFolder + "\\ffmpegargs.txt").Close();
            Console.WriteLine("test");
            StreamWriter writer = new StreamWriter(dataFolder + "\\ffmpegargs.txt");
            // Input and output paths are quoted so spaces survive; -y overwrites an existing
            // output file.
            writer.WriteLine(limitArgs + "-i \"" + this.textBox1.Text + "\" -ab 160k -y \"" + dialog.FileName + "\"");
            writer.Close();
            File.Delete(dataFolder + "\\per.txt");
            // An empty progress file makes each Tick's parse fail until the helper writes a value,
            // leaving the bar unchanged.
            File.Create(dataFolder + "\\per.txt").Close();
            this.dTimer.Start();
            // The helper is started by relative name, so the current directory is reset to the
            // start-up directory.
            Environment.CurrentDirectory = this.MainDirectory;
            this.watchProcess.StartInfo.FileName = "watchprocess.exe";
            this.watchProcess.Start();
        }
        
        private void dTimer_Tick(object sender, EventArgs e) {
            if (this.watchProcess.HasExited) {
                this.dTimer.Stop();
                // The helper ends with ffmpeg's exit code, which is not 0 when the conversion failed.
                if (this.watchProcess.ExitCode != 0) {
                    MessageBox.Show("Conversion failed.");
                    return;
                }
                MessageBox.Show("Conversion completed successfully.");
                if (!this.IsRegistered) {
                    MessageBox.Show("Since you have not registered, only 3 minutes of the source file has been converted.");
                }
            } else {
                try {
                    string dataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Soltedor";
                    StreamReader reader = new StreamReader(dataFolder + "\\per.txt");
                    string line = reader.ReadLine();
                    reader.Close();
                    // The first line holds a fraction; "0.42" becomes 42 on the bar. A read or
                    // parse failure is ignored and retried on the next tick.
                    this.progressBar1.Value = double.Parse(line) * 100d;
                } catch {
                }
            }
        }
        
        private void buttonAbout_Click(object sender, RoutedEventArgs e) {
            new AboutBox1().ShowDialog();
        }
        
        private void buttonSupport_Click(object sender, RoutedEventArgs e) {
            Process.Start("http://www.soltedor.example/rm-to-mp3-converter/support/?version=3.0.0");
        }
        
        private void buttonRegister_Click(object sender, RoutedEventArgs e) {
            // Registration is handled by a separate program in the current directory.
            Process.Start("RegShow.exe");
        }
    }
}
