// A stand-in for the maker's registration program RegShow.exe, which is a licensing service and is
// not rebuilt here. It refuses every registration: it writes no Code value to the registry, so
// the three-minute trial stays in force.
using System.Windows.Forms;

namespace RegShow {
    
    
    /// <summary>
    /// RegShow: tells the user that registration is not available, and ends.
    /// </summary>
    public static class RegShow {
        
        public static void Main() {
            MessageBox.Show("Registration is not available.", "Register");
        }
    }
}
