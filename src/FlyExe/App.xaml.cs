using System.Windows;
using FlightRoute;

namespace FlyExe
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
    }
}
