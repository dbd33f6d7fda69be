/*
 * Event data for a change of RepairLostViewType; the old and new values are fixed at construction
 * and read-only to handlers.
 */
using System;
using WindowsPartitionManager.Models;

namespace WindowsPartitionManager.EventHandlers
{
    public class ViewTypeChangedEventArgs : EventArgs
    {
        public ViewTypeChangedEventArgs(RepairLostViewType oldValue, RepairLostViewType newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue; 
        }

        public RepairLostViewType OldValue { get; private set; }
      public RepairLostViewType NewValue { get; private set; }
    }
}
