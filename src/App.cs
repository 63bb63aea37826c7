using System.Windows;

namespace RM2MP3 {
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {
    }
}
