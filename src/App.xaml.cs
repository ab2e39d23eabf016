using System.Windows;

namespace ViSTATION
{
    public partial class App : Application
    {
    }
}
