using System.Windows;
using System.Windows.Controls;
using System.Net.Http;
using NLog;
using WindowsPartitionManager.Helper;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// UpdateCheckDialog.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateCheckDialog : Window
    {
        public UpdateCheckDialog()
        {
            // Loads the XAML layout; without it the window stays empty.
            InitializeComponent();
            // The check's answers come from the partition service (PipeMsgCmd.UpdateCheck).
            Loaded += async (s, e) => DataContext = (await NamedPipeClient.Instance.GetUpdateCheckInfo())?.Data;
        }
    }
}
