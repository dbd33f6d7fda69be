/*
 * Shared base for partition tasks where the user resizes space before confirming. The constructor
 * stores the task and builds a bindable drive-letter list. OnSpaceAdjustCompleted is the hook that
 * subclasses override to rebuild the disk layout once the user finishes adjusting sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TS.MvvmLight.Command;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.ViewModels
{
    public class AdjustPartitionTaskVMBase : PartitionTaskVMBase
    {
        private int _selectedIndex;
        private bool _hasSpecialCharacter;

        /// <summary>
        /// A new command object is built on every read of this property.
        /// </summary>
        public DelegateCommand ExecuteSpaceAdjustCompleted { get { return new DelegateCommand(OnSpaceAdjustCompleted); } }

        public List<string> UnallocatedLetters { get; set; }

        public int SelectedIndex { get { return _selectedIndex; } set { if (_selectedIndex != value) { _selectedIndex = value; RaisePropertyChanged("SelectedIndex"); } } }

        public bool HasSpecialCharacter { get { return _hasSpecialCharacter; } set { if (_hasSpecialCharacter != value) { _hasSpecialCharacter = value; RaisePropertyChanged("HasSpecialCharacter"); } } }


        public AdjustPartitionTaskVMBase(TaskInfo task, List<string> allocatedLetters)
        {
            this.NewTask = task;
            List<string> unallocatedLetters = DriveHelper.GetUnallocatedLetters();
            if (allocatedLetters != null && allocatedLetters.Count > 0)
            {
                // Letters already claimed by other pending tasks are dropped from the system's
                // free letters.
                unallocatedLetters = unallocatedLetters.Where(p => !allocatedLetters.Contains(p)).ToList();
            }

            var letters = new List<string>(unallocatedLetters);
            letters.Remove("A:");
            letters.Remove("B:");
            this.UnallocatedLetters = new List<string> { "*:" };
            this.UnallocatedLetters.AddRange(unallocatedLetters);
            // "*:" sits at index 0, and the default is the first free letter other than A: or B:.
            // For example, free letters [A:, B:, E:] give the list [*:, A:, B:, E:] and
            // SelectedIndex 3. With no such letter, index 0 ("*:") is used.
            SelectedIndex = letters.Count > 0 ? this.UnallocatedLetters.IndexOf(letters[0]) : 0;
        }

        protected virtual void OnSpaceAdjustCompleted()
        {
        }
    }
}
