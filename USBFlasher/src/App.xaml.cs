using System.Windows;

namespace USBFlasher
{
    public partial class App : Application
    {
    }
}
