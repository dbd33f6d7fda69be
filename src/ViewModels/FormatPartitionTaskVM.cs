/*
 * View model for formatting a partition. After the label check and a yes/cancel dialog whose
 * answer is sent to analytics, it marks the target as empty and hands off to the base
 * confirmation.
 */
using System;
using TS.MvvmLight.Command;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    public class FormatPartitionTaskVM : PartitionTaskVMBase
    {
        private bool _hasSpecialCharacter;

        public bool HasSpecialCharacter { get { return _hasSpecialCharacter; } set { if (_hasSpecialCharacter != value) { _hasSpecialCharacter = value; RaisePropertyChanged("HasSpecialCharacter"); } } }


        protected override void OnConfirm()
        {
            // For non-NTFS file systems, a label with an invalid drive character sets
            // HasSpecialCharacter and stops confirmation.
            if (!string.IsNullOrWhiteSpace(NewTask.Target.Name) && NewTask.Target.System_type != FileSystemType.NTFS)
            {
                this.HasSpecialCharacter = NewTask.Target.Name.IndexOfAny(DriveHelper.InvalidDirveChars) >= 0;
                if (this.HasSpecialCharacter)
                {
                    return;
                }
            }

            bool isConfirmed = DialogHelper.ShowDialog(LanguageHelper.GetString("partition_operation_format"), LanguageHelper.GetString("Btn_Yes"), LanguageHelper.GetString("Btn_Cancel"));
            GAHelper.SendGAReport(GACategory.FormatPartition, GAction.FormatConfirm, isConfirmed ? "Sure" : "Cancel");
            // Cancel returns without changing the target; both answers were already reported as a
            // GA event.
            if (!isConfirmed)
            {
                return;
            }

            // Formatting is modelled as wiping all data: free equals total, used is 0, and the
            // over-limit flag is cleared.
            NewTask.Target.Free_size = NewTask.Target.Total_size;
            NewTask.Target.Used_size = 0;
            NewTask.Target.IsOverLimit = false;
            base.OnConfirm();
        }
    }
}
