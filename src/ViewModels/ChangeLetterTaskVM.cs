/*
 * View model for reassigning a partition's drive letter. It offers "*:" followed by the letters
 * that are free on the machine and not claimed by other pending tasks. It refuses to confirm when
 * the source and target mount points are both blank or both "*:".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TS.MvvmLight.Command;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    public class ChangeLetterTaskVM : PartitionTaskVMBase
    {
        private int _selectedIndex;
        public List<string> UnallocatedLetters { get; set; }

        public int SelectedIndex { get { return _selectedIndex; } set { if (_selectedIndex != value) { _selectedIndex = value; RaisePropertyChanged("SelectedIndex"); } } }


        public ChangeLetterTaskVM(TaskInfo task, List<string> allocatedLetters)
        {
            try
            {
                this.NewTask = task;
                List<string> unallocatedLetters = DriveHelper.GetUnallocatedLetters();
                if (allocatedLetters != null && allocatedLetters.Count > 0)
                {
                    unallocatedLetters = unallocatedLetters.Where(p => !allocatedLetters.Contains(p)).ToList();
                }
                this.UnallocatedLetters = new List<string> { "*:" };
                this.UnallocatedLetters.AddRange(unallocatedLetters);
                // Unlike the adjust base class, the default selection is index 0, the "*:" entry.
                SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // Any failure while building the list is logged and swallowed, so NewTask may be
                // set while UnallocatedLetters is still null.
                _logger.Error(ex);
            }
        }

        protected override void OnConfirm()
        {
            // A no-op change is blocked: both mount points empty, or both "*:" compared
            // case-insensitively. In that case a message dialog is shown and base.OnConfirm is not
            // called.
            if ((string.IsNullOrWhiteSpace(NewTask.Source.Mount_point) && string.IsNullOrWhiteSpace(NewTask.Target.Mount_point))
                || (string.Equals(NewTask.Source.Mount_point, "*:", StringComparison.OrdinalIgnoreCase)
                && string.Equals(NewTask.Target.Mount_point, "*:", StringComparison.OrdinalIgnoreCase)))
            {
                DialogHelper.ShowDialog(LanguageHelper.GetString("partition_operation_changeletter"), LanguageHelper.GetString("Btn_Ok"));
                return;
            }
            base.OnConfirm();
        }
    }
}
