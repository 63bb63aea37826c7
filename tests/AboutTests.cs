/*
 * Opens the About box modally and records every control's text once it is shown. It then clicks
 * the accept button and checks the dialog result and the recorded text.
 */
using System.Windows.Forms;
using Xunit;

namespace RM2MP3.Tests {
    
    
    /// <summary>
    /// The About job: the box that Window1.buttonAbout_Click opens.
    /// </summary>
    public class AboutTests {
        
        [Fact]
        public void AboutBoxShowsTheProductVersionAndCompanyAndOkClosesIt() {
            AboutBox1 box = new AboutBox1();
            string shown = "";
            // Shown fires inside ShowDialog's modal loop, so this click is what lets ShowDialog
            // return.
            box.Shown += (sender, e) => {
                foreach (Control control in box.Controls) {
                    shown += control.Text + "\n";
                }
                ((Button)box.AcceptButton).PerformClick();
            };
            Assert.Equal(DialogResult.OK, box.ShowDialog());
            Assert.Contains("Soltedor RM to MP3 Converter", shown);
            Assert.Contains("Version 3.0.0", shown);
            Assert.Contains("DRALAVEL Technologies", shown);
        }
    }
}
