/*
 * Shows a modal purchase dialog over the main window and keeps the open instance in a static
 * field, so that CloseDialog can close it from elsewhere. The buy button sends two GAHelper
 * reports and hands the label to BuyHeper.ShowBuy. The register link clears the close-button flag,
 * closes the window, then opens registration. On close, a report is sent. Unless the register link
 * was used, a confirmation prompt offers registration, and its text depends on whether the label
 * is "FileBackUp".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using TS.MvvmLight.Command;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Dialogs
{
    /// <summary>
    /// BuyDialog.xaml 的交互逻辑
    /// </summary>
    public partial class BuyDialog
    {
        /// <summary>
        /// Stays true unless the register link is used. OnClosed reads it to decide whether to show
        /// the registration prompt and send the "Yes"/"No" report.
        /// </summary>
        private bool _isCloseBtn = true;

        /// <summary>
        /// Static, so only the latest dialog is tracked; a second ShowBuyDialog call replaces the
        /// reference.
        /// </summary>
        private static BuyDialog _dialog;
        private string _label;

        public BuyDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     Show buy dialog
        /// </summary>
        public static void ShowBuyDialog(string label)
        {
            try
            {
                _dialog = new BuyDialog
                {
                    Owner = Application.Current.MainWindow,
                    _label = label
                };
                // Clears the static reference once the window closes, so a later CloseDialog call
                // does nothing.
                _dialog.Closed += (s, e) => { _dialog = null; };
                // Blocks until the window closes, which also runs OnClosed and its prompt.
                _dialog.ShowDialog();
            }
            catch 
            {
            }
        }

        public static void CloseDialog()
        {
            try
            {
                _dialog?.Close();
            }
            catch 
            {
            }
        }

        private void OnBuyClick(object sender, RoutedEventArgs e)
        {
            GAHelper.SendGAReport(GACategory.Buy, GAction.BuyClick, "Buy");
            // The same label is sent as the report detail and then passed to ShowBuy.
            GAHelper.SendGAReport(GACategory.Buy, GAction.BuyNow, _label);
            BuyHeper.ShowBuy(_label);
        }

        /// <summary>
        ///     On window closed
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            GAHelper.SendGAReport(GACategory.Buy, GAction.BuyClick, "Close");
            if (_isCloseBtn)
            {
                // For example, closing with the label "FileBackUp" shows the backup guide text,
                // and any other label shows "active_product_tips". Confirming sends "Yes", opens
                // registration and returns, so the "No" report below is skipped.
                if (DialogHelper.ShowDialog(_label== "FileBackUp" ? LanguageHelper.GetString("Backup_BackupCreate_GuideBug_DialogText") : LanguageHelper.GetString("active_product_tips"),
                    LanguageHelper.GetString("Btn_Sure"), LanguageHelper.GetString("Btn_Cancel"), MessageIcon.None, true))
                {
                    GAHelper.SendGAReport(GACategory.ActivePop, GAction.GoToRegiste, "Yes");
                    BuyHeper.ShowReigster();
                    return;
                }
            }

            // Reached with the flag still true only when the prompt was declined.
            if (_isCloseBtn)
            {
                GAHelper.SendGAReport(GACategory.ActivePop, GAction.GoToRegiste, "No");
            }
        }

        private void Run_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Must be cleared before Close, because OnClosed runs as part of closing and would
                // otherwise show the registration prompt a second time.
                _isCloseBtn = false;
                Close();
                GAHelper.SendGAReport(GACategory.Buy, GAction.BuyClick, "Register");
                BuyHeper.ShowReigster();
            }
            catch (Exception ex)
            {

            }
        }
    }
}
