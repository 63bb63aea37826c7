using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace RM2MP3 {
    
    
    /// <summary>
    /// AboutBox1: shows the product's name, version, copyright and company, read from this
    /// assembly's attributes, and an OK button that closes it.
    /// </summary>
    public class AboutBox1 : Form {
        
        public AboutBox1() {
            Assembly assembly = typeof(AboutBox1).Assembly;
            // The product name is read once and used both as the label's first line and in the
            // window title.
            string product = this.Read<AssemblyProductAttribute>(assembly).Product;
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.Padding = new Padding(10);
            label.Text = string.Join(Environment.NewLine, product,
                "Version " + assembly.GetName().Version.ToString(),
                this.Read<AssemblyCopyrightAttribute>(assembly).Copyright,
                this.Read<AssemblyCompanyAttribute>(assembly).Company);
            Button ok = new Button();
            ok.Text = "OK";
            ok.Dock = DockStyle.Bottom;
            ok.DialogResult = DialogResult.OK;
            // The Fill label is added before the Bottom button because WinForms docks controls in
            // reverse of their Controls order, so the button takes its strip first and the label
            // gets the rest.
            this.Controls.Add(label);
            this.Controls.Add(ok);
            this.AcceptButton = ok;
            this.Text = "About " + product;
            this.ClientSize = new Size(320, 130);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
        }
        
        /// <summary>
        /// Returns null when the assembly has no such attribute, and the member reads in the
        /// constructor rely on it being present.
        /// </summary>
        private T Read<T>(Assembly assembly) where T : Attribute {
            return (T)Attribute.GetCustomAttribute(assembly, typeof(T));
        }
    }
}
