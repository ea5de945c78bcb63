using SimpleAcquisition.TeltaLorData;
using System.Windows;
using ImageEditViewModule.Config;
using DataModule;

namespace OneImageEditor
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
    }
}
