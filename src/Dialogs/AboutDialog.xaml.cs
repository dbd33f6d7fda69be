using System.Windows;
using TSCommon;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// AboutDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
        }

        private void HomeLinkClick(object sender, RoutedEventArgs e)
        {
            Common.Instance().JumpLink(ProductLinkType.OfficialWebSite);
        }

        /// <summary>
        /// Text is set when the window loads, so every opening shows the current values.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.homeAddress.Text = Common.Instance().GetHomeAddressForAboutShow();
            this.productName.Text = Helper.MainAssemblyHelper.Title;
            this.version.Text = Helper.MainAssemblyHelper.Version;
            this.Copy.Text = Helper.MainAssemblyHelper.Copyright;
        }
    }
}
