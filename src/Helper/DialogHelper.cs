/*
 * Opens the application's dialogs and message boxes, each owned by the main window, and returns
 * the user's answer where there is one. The message-box methods first send a
 * CloseDiskRiskTipDialog message, then bracket the box with BackGray true and false messages,
 * reading the result after DispatcherHelper.SyncRunOnUI returns; the Async variants queue the work
 * with AsyncRunOnUI and return at once with no result. The backup dialogs save
 * NamedPipeClient.Instance.IsExcuting, set it true while open and put the saved value back when
 * the dialog closes. Disk risk dialogs are tracked in a static dictionary so that opening one
 * first closes any earlier ones. Many methods swallow every exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using WindowsPartitionManager.Dialogs;
using WindowsPartitionManager.Managers;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.Helper
{
    /// <summary>
    /// Holds no state of its own besides _dialogDic; every member is static.
    /// </summary>
    public static class DialogHelper
    {
        /// <summary>
        /// Runs on the calling thread with no dispatcher call, so it relies on being called on the
        /// UI thread: setting Owner to the main window from another thread throws, and the empty
        /// catch would hide it. ShowDialog blocks until the About window closes.
        /// </summary>
        public static void ShowAboutDialog()
        {
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);
            // The gray backdrop is switched on before the try so that the finally below always
            // switches it off, even when building or showing the dialog throws.
            Messenger.Default.Send(true, MsgType.BackGray);
            try
            {
                var dialog = new AboutDialog { Owner = Application.Current.MainWindow };
                dialog.ShowDialog();
            }
            catch
            { }
            finally
            {
                Messenger.Default.Send(false, MsgType.BackGray);
            }
        }

        /// <summary>
        /// MessageDialog closes on OK; isCloseOnClickingOK = false keeps it open after OK until
        /// cancel or ×.
        /// </summary>
        public static bool ShowDialog(string text, string okText, string canceText = null, MessageIcon icon = MessageIcon.Warn, bool isoffest = true, bool isCloseOnClickingOK = true)
        {
            // Sent on the caller's thread before marshalling, so the close request for disk risk
            // tip windows goes out before the message box appears.
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);
            // Stays false unless the delegate assigns it, so false is the default answer.
            bool result = false;
            // The result is read right after SyncRunOnUI returns, so this code relies on the
            // delegate having finished by then; the backdrop messages inside it run on the UI
            // thread around the modal box.
            DispatcherHelper.SyncRunOnUI(() =>
            {
                Messenger.Default.Send(true, MsgType.BackGray);
                // The icon is looked up by name: MessageIcon.Warn gives the key "Icon_Msg_Warn";
                // if the key is missing or its value is not an ImageSource, the as cast passes
                // null.
                result = WindowsPartitionManager.Dialogs.MessageDialog.ShowDialog(text, okText, canceText, Application.Current.Resources["Icon_Msg_" + icon.ToString()] as ImageSource, isoffest, isCloseOnClickingOK: isCloseOnClickingOK);
                Messenger.Default.Send(false, MsgType.BackGray);
            });
            return result;
        }

        /// <summary>
        /// Same flow as ShowDialog but with no BackGray messages, so the backdrop is left as it is;
        /// isCheck is passed positionally right after isoffest.
        /// </summary>
        public static bool ShowDialogNotBackGray(string text, string okText, string canceText = null, MessageIcon icon = MessageIcon.Warn, bool isoffest = true, bool isCheck = false)
        {
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);
            bool result = false;
            DispatcherHelper.SyncRunOnUI(() =>
            {
                result = WindowsPartitionManager.Dialogs.MessageDialog.ShowDialog(text, okText, canceText, Application.Current.Resources["Icon_Msg_" + icon.ToString()] as ImageSource, isoffest, isCheck);
            });
            return result;
        }

        /// <summary>
        /// second is passed as an int, which selects a different MessageDialog.ShowDialog overload
        /// from the one used above; its default is 0.
        /// </summary>
        public static bool ShowDelayDialog(string text, string okText, string canceText = null, MessageIcon icon = MessageIcon.Warn, int second = 0)
        {
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);
            bool result = false;
            DispatcherHelper.SyncRunOnUI(() =>
            {
                Messenger.Default.Send(true, MsgType.BackGray);
                result = WindowsPartitionManager.Dialogs.MessageDialog.ShowDialog(text, okText, canceText, Application.Current.Resources["Icon_Msg_" + icon.ToString()] as ImageSource, second);
                Messenger.Default.Send(false, MsgType.BackGray);
            });
            return result;
        }

        /// <summary>
        /// Uses MessageDialogEx, which takes a separate title; unlike the other message-box
        /// overloads both button texts are required and the icon defaults to Error.
        /// </summary>
        public static bool ShowDialog(string title, string text,
            string okText, string canceText, MessageIcon icon = MessageIcon.Error)
        {
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);
            bool result = false;
            DispatcherHelper.SyncRunOnUI(() =>
            {
                Messenger.Default.Send(true, MsgType.BackGray);
                result = WindowsPartitionManager.Dialogs.MessageDialogEx.ShowDialog(title, text, okText, canceText, Application.Current.Resources["Icon_Msg_" + icon.ToString()] as ImageSource);
                Messenger.Default.Send(false, MsgType.BackGray);
            });
            return result;
        }

        /// <summary>
        /// Queues the box with AsyncRunOnUI and returns at once, so the box's return value is
        /// discarded and no backdrop is shown.
        /// </summary>
        public static void ShowDialogAsync(string text, string okText, string canceText = null, MessageIcon icon = MessageIcon.Warn)
        {
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);
            DispatcherHelper.AsyncRunOnUI(() =>
            {
                WindowsPartitionManager.Dialogs.MessageDialog.ShowDialog(text, okText, canceText, Application.Current.Resources["Icon_Msg_" + icon.ToString()] as ImageSource);
            });
        }

        /// <summary>
        /// Shows a message with a subtitle through MessageHasSubtitleDialog behind the backdrop;
        /// the icon defaults to Error here but to Warn in the Async variant below.
        /// </summary>
        public static bool ShowHasSubtitleDialog(string text, string subtitleText, string okText, string canceText,
            MessageIcon icon = MessageIcon.Error)
        {
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);
            bool result = false;
            DispatcherHelper.SyncRunOnUI(() =>
            {
                Messenger.Default.Send(true, MsgType.BackGray);
                result = WindowsPartitionManager.Dialogs.MessageHasSubtitleDialog.ShowDialog(text, subtitleText, okText, canceText, Application.Current.Resources["Icon_Msg_" + icon.ToString()] as ImageSource);
                Messenger.Default.Send(false, MsgType.BackGray);
            });
            return result;
        }

        /// <summary>
        /// Same as ShowHasSubtitleDialog without the BackGray messages.
        /// </summary>
        public static bool ShowHasSubtitleNotBackGrayDialog(string text, string subtitleText, string okText,
            string canceText, MessageIcon icon = MessageIcon.Error)
        {
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);
            bool result = false;
            DispatcherHelper.SyncRunOnUI(() =>
            {
                result = WindowsPartitionManager.Dialogs.MessageHasSubtitleDialog.ShowDialog(text, subtitleText, okText, canceText, Application.Current.Resources["Icon_Msg_" + icon.ToString()] as ImageSource);
            });
            return result;
        }

        /// <summary>
        /// Queued on the UI thread; the method returns before the dialog closes and discards its
        /// result.
        /// </summary>
        public static void ShowHasSubtitleDialogAsync(string text, string subtitleText, string okText, string canceText = null, MessageIcon icon = MessageIcon.Warn)
        {
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);
            DispatcherHelper.AsyncRunOnUI(() =>
            {
                WindowsPartitionManager.Dialogs.MessageHasSubtitleDialog.ShowDialog(text, subtitleText, okText, canceText, Application.Current.Resources["Icon_Msg_" + icon.ToString()] as ImageSource);
            });
        }

        /// <summary>
        /// Returns nothing; the buy dialog runs synchronously on the UI thread between the two
        /// backdrop messages.
        /// </summary>
        public static void ShowBuyDialog(string label)
        {
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);

            DispatcherHelper.SyncRunOnUI(() =>
            {
                Messenger.Default.Send(true, MsgType.BackGray);

                BuyDialog.ShowBuyDialog(label);

                Messenger.Default.Send(false, MsgType.BackGray);
            });
        }

        /// <summary>
        /// 更新对话框
        /// </summary>
        public static void ShowUpdateDialog()
        {
            // Unlike ShowAboutDialog, the backdrop is switched on before the close message is
            // sent; both happen on the calling thread, outside the try.
            Messenger.Default.Send(true, MsgType.BackGray);
            Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);
            try
            {
                var dialog = new UpdateCheckDialog { Owner = Application.Current.MainWindow };
                dialog.ShowDialog();
            }
            catch
            { }
            finally
            {
                Messenger.Default.Send(false, MsgType.BackGray);
            }
        }

        /// <summary>
        /// 关闭所有弹出框
        /// </summary>
        public static void CloseAllDialog()
        {
            // One try covers all three close calls, so an exception from an earlier call skips the
            // later ones and is then swallowed.
            try
            {
                CommonRegister.Helpers.NewRegisterBuyHelper.CloseRegisterWin();
                BuyDialog.CloseDialog();
                WindowsPartitionManager.Dialogs.MessageDialog.CloseAllDialog();
            }
            catch
            { }
        }

        /// <summary>
        /// Used as a set of the disk risk dialogs opened below; the string value is always empty.
        /// Entries are added before each dialog is shown and removed only by
        /// CloseAllDiskRiskTipDialog, so a closed dialog stays listed until the next call to it.
        /// </summary>
        private static readonly Dictionary<DiskRiskTipDialog, string> _dialogDic = new Dictionary<DiskRiskTipDialog, string>();
        /// <summary>
        /// 显示非健康硬盘弹出框
        /// </summary>
        public static void ShowDiskRiskTipDialog(DiskInfo sourceDisk, DiskInfo targetDisk, DiskRiskTipViewType tipViewType)
        {
            Messenger.Default.Send(true, MsgType.BackGray);
            try
            {
                // Closes and forgets every tracked dialog first, so only the new dialog is tracked
                // once it is added.
                CloseAllDiskRiskTipDialog();

                var dialog = new DiskRiskTipDialog(sourceDisk, targetDisk, tipViewType);
                dialog.Owner = Application.Current.MainWindow;
                // Added before ShowDialog, which blocks until the window closes, so the dialog is
                // tracked for its whole modal life and a CloseAllDiskRiskTipDialog call made while
                // it is open can reach it.
                _dialogDic.Add(dialog, string.Empty);
                dialog.ShowDialog();
            }
            catch
            { }
            finally
            {
                Messenger.Default.Send(false, MsgType.BackGray);
            }
        }

        /// <summary>
        /// 显示磁盘已损坏弹窗
        /// </summary>
        public static void ShowHealthyDiskRiskTipDialog(DiskInfo sourceDisk, DiskRiskTipViewType tipViewType, ErrorCode errorCode)
        {
            Messenger.Default.Send(true, MsgType.BackGray);
            try
            {
                CloseAllDiskRiskTipDialog();

                // Same steps as ShowDiskRiskTipDialog above, but the dialog is built from one disk
                // and an error code instead of a source and target disk.
                var dialog = new DiskRiskTipDialog(sourceDisk, tipViewType, errorCode);
                dialog.Owner = Application.Current.MainWindow;
                _dialogDic.Add(dialog, string.Empty);
                dialog.ShowDialog();
            }
            catch
            { }
            finally
            {
                Messenger.Default.Send(false, MsgType.BackGray);
            }
        }

        /// <summary>
        /// Opens a modeless DisRiskToolTipDialog with Show and returns at once; it sends no
        /// backdrop messages and does not add the window to _dialogDic, so
        /// CloseAllDiskRiskTipDialog does not close it.
        /// </summary>
        public static void ShowDiskRiskTipDialog(DiskInfo sourceDisk, DiskRiskTipViewType tipViewType, ErrorCode errorCode)
        {
            try
            {
                var dialog = new DisRiskToolTipDialog(sourceDisk, tipViewType, errorCode);
                // WorkArea is the primary screen's area minus the taskbar, in device-independent
                // units.
                var Screen = SystemParameters.WorkArea;
                // Both branches place the window the same way; the branch only decides whether
                // WindowStartupLocation is first set to Manual.
                if (Application.Current.MainWindow != null && Application.Current.MainWindow != dialog)
                {
                    try
                    {
                        dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                    }
                    catch
                    { }
                    finally
                    {
                        // Anchors the window 10 units from the bottom-right corner of the work
                        // area: with a right edge of 1920, a bottom of 1040 and a 360 by 200
                        // window, Left is 1550 and Top is 830. This needs Width and Height set
                        // explicitly, since an auto-sized WPF window reports NaN here.
                        dialog.Left = Screen.Right - dialog.Width - 10;
                        dialog.Top = Screen.Bottom - dialog.Height - 10;
                    }
                }
                else
                {
                    dialog.Left = Screen.Right - dialog.Width - 10;
                    dialog.Top = Screen.Bottom - dialog.Height - 10;
                }
                dialog.Show();
                dialog.ShowActivated = true;
                // Activate brings the newly shown window to the foreground.
                dialog.Activate();
            }
            catch
            { }
        }

        /// <summary>
        /// 关闭所有非健康硬盘对话框
        /// </summary>
        public static void CloseAllDiskRiskTipDialog()
        {
            if (_dialogDic.Count == 0)
            {
                return;
            }

            // Loops over a ToList copy of the keys, so the dictionary itself is not enumerated
            // while windows close; each Close has its own try so one failing window does not stop
            // the rest.
            foreach (var dialog in _dialogDic.Keys.ToList())
            {
                try
                {
                    dialog.Close();
                }
                catch
                { }
            }
            // Cleared after the loop, so every entry is forgotten even when its Close threw.
            _dialogDic.Clear();
        }
        /// <summary>
        /// 备份任务删除提示框
        /// </summary>
        public static bool ShowBackupTaskDeleteTipDialog(string backuptask_guid, string content_text = null, bool issuccess_guid = false)
        {
            bool result = false;
            // Saves the caller's IsExcuting value so it can be put back after the dialog; nested
            // calls each restore what they saw.
            var isExcuting = NamedPipeClient.Instance.IsExcuting;
            try
            {
                // Held true for as long as the modal dialog is open.
                NamedPipeClient.Instance.IsExcuting = true;
                Messenger.Default.Send<object>(null, MsgType.CloseDiskRiskTipDialog);
                DispatcherHelper.SyncRunOnUI(() =>
                {
                    Messenger.Default.Send(true, MsgType.BackGray);
                    result = WindowsPartitionManager.Dialogs.BackupTaskDeleteTipDialog.ShowDialog(backuptask_guid, content_text, issuccess_guid);
                    Messenger.Default.Send(false, MsgType.BackGray);

                });
            }
            catch
            {
            }
            // Outside the try but after a catch that swallows everything, so the saved value is
            // put back whether or not the dialog threw; result stays false in that case.
            NamedPipeClient.Instance.IsExcuting = isExcuting;
            return result;
        }
        /// <summary>
        /// 备份同步页面
        /// </summary>
        public static void ShowBackupRestoreImpartDialog(BackupRestoreInvokeType restoreInvokeType, string parameter = null)
        {
            // Captured before IsExcuting is set true, and the lambda below closes over this local,
            // so the value restored on close is the one seen at entry.
            var isExcuting = NamedPipeClient.Instance.IsExcuting;
            try
            {
                Messenger.Default.Send(true, MsgType.BackGray);
                NamedPipeClient.Instance.IsExcuting = true;
                // The first-run report is sent once: the config flag is cleared right after, on
                // the calling thread, before the dialog is queued.
                if (AppConfigHelper.Instance.IsFirstExcutingBackUp)
                {
                    GAHelper.SendGAReport(GACategory.FirstRunBackupPage, GAction.FirstRunBackupSelect, "Restore");
                    AppConfigHelper.Instance.IsFirstExcutingBackUp = false;
                }
                // AsyncRunOnUI queues the dialog and this method returns at once; the backdrop and
                // busy flag set above stay on until the queued finally runs after the dialog
                // closes. When two such dialogs overlap, each restores the value it saw at entry,
                // so the flag's final value depends on the order they close.
                DispatcherHelper.AsyncRunOnUI(() =>
                {
                    try
                    {
                        var dialog = new BackupRestoreImpartDialog(restoreInvokeType, parameter) { Owner = Application.Current.MainWindow };
                        dialog.ShowDialog();
                    }
                    catch
                    { }
                    finally
                    {
                        Messenger.Default.Send(false, MsgType.BackGray);
                        NamedPipeClient.Instance.IsExcuting = isExcuting;
                    }
                });
            }
            catch
            {
                // The queued callback puts the busy flag back when the dialog closes; if queuing
                // fails, it is put back here.
                NamedPipeClient.Instance.IsExcuting = isExcuting;
            }
        }

        /// <summary>
        /// 备份任务管理界面
        /// </summary>
        public static void ShowBackupTaskManageDialog(string backup_task_guid)
        {
            // Same pattern as ShowBackupRestoreImpartDialog: backdrop and IsExcuting are set on
            // the calling thread, the dialog is queued, and both are undone in the queued finally
            // once the dialog closes.
            var isExcuting = NamedPipeClient.Instance.IsExcuting;
            try
            {
                Messenger.Default.Send(true, MsgType.BackGray);
                NamedPipeClient.Instance.IsExcuting = true;
                // backup_task_guid is captured by the lambda and used only when the queued work
                // runs.
                DispatcherHelper.AsyncRunOnUI(() =>
                {
                    try
                    {
                        var dialog = new BackupTaskManageDialog(backup_task_guid) { Owner = Application.Current.MainWindow };
                        dialog.ShowDialog();
                    }
                    catch
                    { }
                    finally
                    {
                        Messenger.Default.Send(false, MsgType.BackGray);
                        NamedPipeClient.Instance.IsExcuting = isExcuting;
                    }
                });
            }
            catch
            {
                NamedPipeClient.Instance.IsExcuting = isExcuting;
            }
        }

        /// <summary>
        /// 文件备份源选择界面
        /// </summary>
        public static void ShowFilesBackupSourcePreviewDialog(string backup_task_guid)
        {
            // Follows the same save, set, queue and restore sequence as
            // ShowBackupTaskManageDialog, for the file source preview dialog.
            var isExcuting = NamedPipeClient.Instance.IsExcuting;
            try
            {
                Messenger.Default.Send(true, MsgType.BackGray);
                NamedPipeClient.Instance.IsExcuting = true;
                DispatcherHelper.AsyncRunOnUI(() =>
                {
                    try
                    {
                        var dialog = new FilesBackupSourcePreviewDialog(backup_task_guid) { Owner = Application.Current.MainWindow };
                        dialog.ShowDialog();
                    }
                    catch
                    { }
                    finally
                    {
                        Messenger.Default.Send(false, MsgType.BackGray);
                        NamedPipeClient.Instance.IsExcuting = isExcuting;
                    }
                });
            }
            catch
            {
                NamedPipeClient.Instance.IsExcuting = isExcuting;
            }
        }

        /// <summary>
        /// 系统备份恢复 PE 界面
        /// </summary>
        public static void ShowSystemBackupRestorePEDialog(DiskPartitionManagerItem diskPartitionManagerItem, 
            DiskInfo TargetdiskInfo, BackupSuccessDocument successDocument)
        {
            // Same sequence again; the three arguments are captured by the lambda and handed to
            // the dialog when it is created on the UI thread.
            var isExcuting = NamedPipeClient.Instance.IsExcuting;
            try
            {
                Messenger.Default.Send(true, MsgType.BackGray);
                NamedPipeClient.Instance.IsExcuting = true;
                DispatcherHelper.AsyncRunOnUI(() =>
                {
                    try
                    {
                        var dialog = new SystemBackupRestorePEDialog(diskPartitionManagerItem, TargetdiskInfo, successDocument) { Owner = Application.Current.MainWindow };
                        dialog.ShowDialog();
                    }
                    catch
                    { }
                    finally
                    {
                        Messenger.Default.Send(false, MsgType.BackGray);
                        // Puts back the caller's saved flag when the dialog closes.
                        NamedPipeClient.Instance.IsExcuting = isExcuting;
                    }
                });
            }
            catch
            {
                NamedPipeClient.Instance.IsExcuting = isExcuting;
            }
        }

        /// <summary>
        /// 备份日志管理窗口
        /// </summary>
        public static void ShowBackupLogManagerDialog()
        {
            var isExcuting = NamedPipeClient.Instance.IsExcuting;
            try
            {
                Messenger.Default.Send(true, MsgType.BackGray);
                NamedPipeClient.Instance.IsExcuting = true;
                DispatcherHelper.AsyncRunOnUI(() =>
                {
                    try
                    {
                        // The analytics report is sent inside the queued work, once per opening
                        // and before the window is created; a new view model is made for every
                        // opening.
                        GAHelper.SendGAReport(GACategory.BackupLogPage, GAction.BackupLog, "Null");
                        var dialog = new BackupLogManagerDialog() { Owner = Application.Current.MainWindow, DataContext = new BackupLogManagerVM() };
                        dialog.ShowDialog();
                    }
                    catch
                    { }
                    finally
                    { 
                        Messenger.Default.Send(false, MsgType.BackGray);
                        NamedPipeClient.Instance.IsExcuting = isExcuting;
                    }
                });
            }
            catch
            {
                NamedPipeClient.Instance.IsExcuting = isExcuting;
            }
        }

        /// <summary>
        /// 备份恢复指引界面
        /// </summary>
        /// <param name="isNotBackGray">为 true 时不显示灰色背景</param>
        public static void ShowBackupGuideDialog(bool isNotBackGray = false)
        {
            var isExcuting = NamedPipeClient.Instance.IsExcuting;
            try
            {
                // isNotBackGray gates both the on message here and the off message in the finally,
                // so the backdrop messages stay paired; IsExcuting is saved, set and restored
                // either way.
                if (!isNotBackGray)
                {
                    Messenger.Default.Send(true, MsgType.BackGray);
                }
                NamedPipeClient.Instance.IsExcuting = true;
                DispatcherHelper.AsyncRunOnUI(() =>
                {
                    try
                    {
                        var dialog = new BackupRestoreGuideDialog() { Owner = Application.Current.MainWindow, DataContext = new BackupRestoreGuideVM() };
                        dialog.ShowDialog();
                    }
                    catch
                    { }
                    finally
                    {
                        if (!isNotBackGray)
                        {
                            Messenger.Default.Send(false, MsgType.BackGray);
                        }
                        NamedPipeClient.Instance.IsExcuting = isExcuting;
                    }
                });
            }
            catch
            {
                NamedPipeClient.Instance.IsExcuting = isExcuting;
            }
        }

        /// <summary>
        /// 备份指引大图
        /// </summary>
        public static void ShowBackupGuideBigImageDialog(BitmapImage showImage, string number, string step_Detail, bool isSpecial)
        {
            // Touches neither the backdrop nor IsExcuting and returns at once. The window is sized
            // to the main window's current ActualWidth and ActualHeight; if there is no main
            // window, the resulting exception is swallowed by the catch.
            DispatcherHelper.AsyncRunOnUI(() =>
            {
                try
                {
                    var dialog = new BackupGuideBigImageDialog() { Owner = Application.Current.MainWindow, DataContext = new BackupGuideBigImageVM(showImage, number, step_Detail, isSpecial), Width = Application.Current.MainWindow.ActualWidth, Height = Application.Current.MainWindow.ActualHeight };
                    dialog.ShowDialog();
                }
                catch
                { }
            });
        }

        /// <summary>
        /// 选择文件或文件夹的弹窗
        /// </summary>
        public static string ShowSelectFileOrFolderDialog(string filter = "*", bool isSelectFolder = false)
        {
            // The empty string is what the caller gets when IsImport is false or when the dialog
            // throws.
            string show_file_path = "";
            try
            {
                // Runs on the calling thread with no dispatcher call; the finally clears the
                // backdrop only after the dialog has closed.
                Messenger.Default.Send(true, MsgType.BackGray);
                SelectFileOrFolderVM selectFileOrFolderVM = new SelectFileOrFolderVM(filter, isSelectFolder);
                SelectFileOrFolderDialog selectFileOrFolderDialog = new SelectFileOrFolderDialog() { Owner = Application.Current.MainWindow, DataContext = selectFileOrFolderVM };
                selectFileOrFolderDialog.ShowDialog();
                // The view model is read after ShowDialog returns; the path is taken only when
                // IsImport is true, otherwise the empty default stands.
                if (selectFileOrFolderVM.IsImport)
                {
                    show_file_path = selectFileOrFolderVM.Check_FileOrFolder_Path;
                }
            }
            catch
            { }
            finally
            {
                Messenger.Default.Send(false, MsgType.BackGray);
            }
            return show_file_path;
        }
        /// <summary>
        /// 点击备份校验进入备份校验页面
        /// </summary>
        public static void ShowBackupVerifyDialog()
        {
            // Unlike the queued backup dialogs, this one runs synchronously on the calling thread,
            // so the finally restores IsExcuting and clears the backdrop only after the dialog has
            // closed.
            var isExcuting = NamedPipeClient.Instance.IsExcuting;
            try
            {
                Messenger.Default.Send(true, MsgType.BackGray);
                NamedPipeClient.Instance.IsExcuting = true;

                // The view model is built from BackupTaskManager.Instance.BackupTasks as they are
                // when the dialog opens.
                BackupCheckCompleteVM backupCheckCompleteVM = new BackupCheckCompleteVM(BackupTaskManager.Instance.BackupTasks);

                BackupCheckCompleteDialog backupCheckCompleteDialog = new BackupCheckCompleteDialog() { Owner = Application.Current.MainWindow, DataContext = backupCheckCompleteVM };
                backupCheckCompleteDialog.ShowDialog();
            }
            catch
            {
            }
            finally
            {
                Messenger.Default.Send(false, MsgType.BackGray);
                NamedPipeClient.Instance.IsExcuting = isExcuting;
            }
        }
    }
}
