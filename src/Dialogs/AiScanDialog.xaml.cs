/*
 * A modal confirmation dialog owned by the application's main window. The static Show hides
 * Window.Show and returns the ShowDialog result, which is true only after the confirm button.
 * Cancel closes without setting DialogResult, so ShowDialog returns false. The text-block click
 * sets false explicitly. The keyword link sends an analytics report, then opens the privacy policy
 * page.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// AiScanDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AiScanDialog : Window
    {
        public new static bool? Show()
        {
            AiScanDialog dialog = new AiScanDialog
            {
                Owner = Application.Current.MainWindow,
            };
            return dialog.ShowDialog();
        }

        /// <summary>
        /// Being private, the constructor can only be reached through Show.
        /// </summary>
        private AiScanDialog()
        {
            InitializeComponent();
        }


        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void ConfirmOpenClick(Object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void KeywordTextBlock_KeywordClick(object sender, TS.MvvmLight.Common.Controls.KeywordRoutedEventArgs e)
        {
            Helper.GAHelper.SendGAReport(Helper.GACategory.FreeTrial, Helper.GAction.ClickUploadUrl, "Null");
            // UseShellExecute must be true for the shell to open a URL in the default browser.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.product.example/privacy-policy.html") { UseShellExecute = true });
        }
    }
}
