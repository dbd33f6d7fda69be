/*
 * Backs a resize dialog for one partition, working on a TaskInfo whose SourceDisk holds the
 * original layout and whose TargetDisk holds the edited one, with allocated partitions on the two
 * disks matched by position. Selecting a partition measures the unallocated space the target can
 * reach on each side. Slider edits are applied in OnSpaceAdjustCompleted, which inserts, grows,
 * shrinks or removes unallocated entries and shifts offsets. OnCheckAdjust instead rebuilds the
 * layout from the source, sharing free space in proportion to used size. On confirm, MBR gaps are
 * trimmed and source and target are compared over repeated passes to build an ordered list of
 * RevisePartInfo moves; the flags IsRefreshing, _isUpdating, _isFirstLoad, _isChecking and
 * IsConfirmed keep these paths from re-entering each other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TS.MvvmLight;
using TS.MvvmLight.Command;
using WindowsPartitionManager.Helper;
using WindowsPartitionManager.Models;
using WindowsPartitionManager.Properties;

namespace WindowsPartitionManager.ViewModels
{
	public class ResizePartitionTaskVM : PartitionTaskVMBase
	{
		/// <summary>
		/// Set true only for the duration of OnPartitionSelected; while it is true, both
		/// OnPartitionSelected and OnSpaceAdjustCompleted return without doing anything.
		/// </summary>
		private bool _isRefreshing;
		/// <summary>
		/// 是否正在刷新
		/// </summary>
		public bool IsRefreshing
		{
			get { return _isRefreshing; }
			set
			{
				if (_isRefreshing != value)
				{
					_isRefreshing = value;
					RaisePropertyChanged("IsRefreshing");
				}
			}
		}

		/// <summary>
		/// When true, OnCheckAdjust redistributes space; a slider change handled in
		/// OnSpaceAdjustCompleted clears it unless _isChecking is set, and its value is copied to
		/// the task on confirm.
		/// </summary>
		private bool _isCheckAdjust;

		public bool IsCheckAdjust
		{
			get { return _isCheckAdjust; }
			set
			{
				if (_isCheckAdjust != value)
				{
					_isCheckAdjust = value;
					RaisePropertyChanged("IsCheckAdjust");
				}
			}
		}

		/// <summary>
		/// Turned on by InitPartitions when the source disk has at most four Normal partitions and
		/// some adjacent pair is, on each side, unallocated, NTFS or FAT32.
		/// </summary>
		private bool _isCanCheckAdjust;

		public bool IsCanCheckAdjust
		{
			get { return _isCanCheckAdjust; }
			set
			{
				if (_isCanCheckAdjust != value)
				{
					_isCanCheckAdjust = value;
					RaisePropertyChanged("IsCanCheckAdjust");
				}
			}
		}



		/// <summary>
		/// Sum of the target's total size and the front and back unallocated totals found by
		/// OnPartitionSelected.
		/// </summary>
		private double _selectPartSize;
		public double SelectPartSize
		{
			get { return _selectPartSize; }
			set
			{
				if (_selectPartSize != value)
				{
					_selectPartSize = value;
					RaisePropertyChanged("SelectPartSize");
				}
			}
		}

		/// <summary>
		/// Re-entry guard: OnPartitionSelected calls InitPartitions, which calls
		/// OnPartitionSelected again, and this flag makes that inner call return at once.
		/// </summary>
		private bool _isUpdating = false;

		/// <summary>
		/// Set by OnConfirm once a change is committed; from then on OnSpaceAdjustCompleted ignores
		/// further calls.
		/// </summary>
		public bool IsConfirmed { get; set; }
		/// <summary>
		/// True while OnCheckAdjust rebuilds the layout, so size changes handled during that time
		/// leave IsCheckAdjust as it is.
		/// </summary>
		private bool _isChecking = false;
		/// <summary>
		/// Each get wraps the handler in a new command; a parameter that is not a PartitionInfo is
		/// ignored by OnPartitionSelected.
		/// </summary>
		public DelegateCommand<Object> ExecutePartitionSelected
		{
			get
			{
				return new DelegateCommand<Object>(OnPartitionSelected);
			}
		}
		public DelegateCommand ExecuteSpaceAdjustCompleted
		{
			get
			{
				return new DelegateCommand(OnSpaceAdjustCompleted);
			}
		}
		public DelegateCommand ExecuteCheckAdjust
		{
			get
			{
				return new DelegateCommand(OnCheckAdjust);
			}
		}

		/// <summary>
		/// Front and back unallocated totals last applied to the list; OnSpaceAdjustCompleted
		/// compares the target's FrontSize and BackSize with these to find how far each edge was
		/// moved.
		/// </summary>
		public double FrontTotalSize { get; set; }
		public double BackTotalSize { get; set; }
		/// <summary>
		/// Unallocated entries found by the last selection scan on each side of the target;
		/// replaced with new lists on every selection.
		/// </summary>
		public List<PartitionInfo> FrontUnlocatePart = new List<PartitionInfo>();
		public List<PartitionInfo> BackUnlocatePart = new List<PartitionInfo>();

		/// <summary>
		/// Set when a selection finds adjacent unallocated space; the next OnSpaceAdjustCompleted
		/// call then only clears it and returns.
		/// </summary>
		private bool _isFirstLoad = false;
		public ResizePartitionTaskVM(TaskInfo task)
		{
			InitPartitions(task);
		}

		/// <summary>
		/// Refreshes per-partition flags on the target disk and then selects a partition; called
		/// from the constructor, from OnPartitionSelected and from OnCheckAdjust.
		/// </summary>
		private void InitPartitions(TaskInfo task, PartitionInfo target = null)
		{
			NewTask = task;
			foreach (PartitionInfo part in task.TargetDisk.Partitions)
			{
				part.IsEnabled = PartitionInfo.IsSupportResize(part);
                _logger.Info(string.Format("part.isenable is {0},part.Partition_type{1},part.System_type{2},part.Free_size{3},part.Is_set_Vmemory{4},part.Is_system_partition{5},part.IsExistCurrentProcess(){6}", part.IsEnabled, part.Partition_type, part.System_type, part.Free_size, part.Is_set_Vmemory, part.Is_system_partition, part.IsExistCurrentProcess()));
                // A partition with a known compress size of zero or less, or a system partition,
                // gets neither slide handle; the check below denies system partitions the left
                // handle again.
                if ((part.Compress_size.HasValue && part.Compress_size.Value <= 0) || part.Is_system_partition)
				{
					part.EnableLeftSlide = false;
					part.EnableRightSlide = false;
				}
				else
				{
					part.EnableLeftSlide = true;
					part.EnableRightSlide = true;
				}
                if (part.Is_system_partition)
                {
                    part.EnableLeftSlide = false;
                }
			}
			// Average adjust is offered only when the source disk has at most four Normal
			// partitions and at least one neighbouring pair qualifies, e.g. [NTFS][FAT32] or
			// [Unallocated][NTFS].
			if ((task.SourceDisk.Partitions.Where(s => s.Partition_type == PartitionType.Normal)?.Count() ?? 5) <= 4)
			{
				for (int i = 0; i < task.SourceDisk.Partitions.Count - 1; i++)
				{
					var prim = task.SourceDisk.Partitions[i];
					var next = task.SourceDisk.Partitions[i + 1];
					if (prim.Partition_type == PartitionType.Unallocated || prim.System_type == FileSystemType.NTFS || prim.System_type == FileSystemType.FAT32)
					{
						if (next.Partition_type == PartitionType.Unallocated || next.System_type == FileSystemType.NTFS || next.System_type == FileSystemType.FAT32)
						{
							IsCanCheckAdjust = true;
						}
					}
				}
			}
			// With no explicit target the task's current Target is reselected; when this runs from
			// inside OnPartitionSelected, the guard flags make the call return at once.
			if (target != null)
			{
				OnPartitionSelected(target);
			}
			else
			{
				OnPartitionSelected(task.Target);
			}
			// The target is forced enabled and selected even if IsSupportResize rejected it above.
			task.Target.IsSelected = true;
			task.Target.IsEnabled = true;
			task.Target.IsSelected = true;
		}

		/// <summary>
		/// Makes the clicked partition the task target and measures how much unallocated space it
		/// can reach on each side.
		/// </summary>
		private void OnPartitionSelected(Object obj)
		{
			var model = obj as PartitionInfo;
			if (model == null || IsRefreshing || _isUpdating)
				return;
			_isUpdating = true;
			IsRefreshing = true;
			// Source and Target are matched by position among allocated partitions, so both disks
			// must list the same allocated partitions in the same order; a model missing from the
			// target list gives index -1, and the list indexer then throws.
			var index = NewTask.TargetDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated).ToList().IndexOf(model);
			NewTask.Source =
				NewTask.SourceDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated).ToList()[index];
			NewTask.Target = NewTask.TargetDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated).ToList()[index];
			var pindex = NewTask.TargetDisk.Partitions.IndexOf(NewTask.Target);
			FrontUnlocatePart = new List<PartitionInfo>();
			BackUnlocatePart = new List<PartitionInfo>();
			int begin = 0;
			int end = NewTask.TargetDisk.Partitions.Count - 1;
			double back = 0.0;

			// Walks right from the target summing unallocated entries, stepping over resizable
			// Normal NTFS or FAT32 partitions and stopping at the first partition of any other
			// kind. Example: [U 10][A][U 5][T][U 20] with A a resizable NTFS partition gives back
			// 20 here and front 15 in the loop below.
			for (int i = (pindex + 1); i <= end; i++)
			{
				var part = NewTask.TargetDisk.Partitions[i];
				if (((part.Partition_type != PartitionType.Normal && part.Partition_type != PartitionType.Unallocated) ||
					 (part.Partition_type == PartitionType.Normal &&
					  part.System_type != FileSystemType.NTFS && part.System_type != FileSystemType.FAT32) ||
					 (part.Partition_type == PartitionType.Normal &&
					  PartitionInfo.IsSupportResize(part) == false)))
				{
					break;
				}

				if (part.Partition_type == PartitionType.Unallocated)
				{
					back += part.Total_size;
					BackUnlocatePart.Add(part);
				}
			}

			NewTask.Target.BackSize = back;
			BackTotalSize = back;
			double front = 0.0;
			// Same walk to the left; stopping at the first blocking partition keeps any space
			// behind it out of reach.
			for (int i = (pindex - 1); i >= begin; i--)
			{
				var part = NewTask.TargetDisk.Partitions[i];
				if (((part.Partition_type != PartitionType.Normal && part.Partition_type != PartitionType.Unallocated) ||
					 (part.Partition_type == PartitionType.Normal &&
					  part.System_type != FileSystemType.NTFS && part.System_type != FileSystemType.FAT32) ||
					 (part.Partition_type == PartitionType.Normal && !PartitionInfo.IsSupportResize(part))))
				{
					break;
				}

				if (part.Partition_type == PartitionType.Unallocated)
				{
					front += part.Total_size;
					FrontUnlocatePart.Add(part);
				}
			}
			NewTask.Target.FrontSize = front;
			FrontTotalSize = front;
			// Continuing the example, a target of 100 gives 100 + 20 + 15 = 135.
			SelectPartSize = NewTask.Target.Total_size + back + front;
			// Reapplies the per-partition flags; its inner OnPartitionSelected call returns at
			// once because _isUpdating and IsRefreshing are still set, which is why both are
			// cleared only afterwards.
			InitPartitions(NewTask);
            if (front != 0 || back != 0)
            {
                _isFirstLoad = true;
            }
            IsRefreshing = false;
            _isUpdating = false;
        }
		/// <summary>
		/// 平均容量空间
		/// </summary>
		private void OnCheckAdjust()
		{
			// Runs only while the box is checked.
			if (!IsCheckAdjust)
				return;
			_isChecking = true;
			var index = NewTask.TargetDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated).ToList().IndexOf(NewTask.Target);
			// Starts from a deep copy of the original source layout, so edits already made with
			// the sliders are discarded.
			var disk = NewTask.SourceDisk.DeepCopy();
			var adjusts = new List<PartitionInfo>();
			var removes = new List<PartitionInfo>();
			// Splits the disk into runs of non-system partitions that are unallocated, NTFS or
			// FAT32; any other partition, or a system partition even if NTFS, ends a run and is
			// left where it is.
			foreach (PartitionInfo part in disk.Partitions)
			{
				if (part.Partition_type != PartitionType.Unallocated &&
					(part.System_type != FileSystemType.NTFS && part.System_type != FileSystemType.FAT32) ||
					part.Is_system_partition)
				{
					if (adjusts != null)
					{
						if (adjusts.Any(s => s.System_type == FileSystemType.NTFS || s.System_type == FileSystemType.FAT32))
						{
							// A run holding a single file-system partition and nothing else is
							// left unchanged.
							if (adjusts.Count == 1)
							{
								adjusts.Clear();
								continue;
							}
							// The free space of the whole run, unallocated entries included, is
							// pooled and shared among its file-system partitions in proportion to
							// their used size, floored, and they are packed back to back from the
							// run's first offset. Example: used 30 free 10, an unallocated entry
							// with Free_size 20, then used 10 free 0, gives a pool of 30 over used
							// 40; the first gets floor(22.5)=22 for a total of 52, the second
							// floor(7.5)=7 for a total of 17, starting 52 after the run's start.
							var offset = adjusts.FirstOrDefault().Disk_offset;
							var free = adjusts.Sum(s => s.Free_size);
							var ntfsparts = adjusts.Where(s => s.System_type == FileSystemType.NTFS || s.System_type == FileSystemType.FAT32);
							var used = ntfsparts.Sum(s => s.Used_size);
							foreach (var prim in ntfsparts)
							{
								prim.Disk_offset = offset;
								prim.Free_size = Math.Floor((prim.Used_size / used) * free);
								prim.Total_size = prim.Used_size + prim.Free_size;
								prim.Actual_size = (long)prim.Total_size;
								// Marks a partition whose free space is below 10% of its total.
								prim.IsOverLimit = prim.Free_size < (prim.Total_size * 0.1);
								offset = (long)(prim.Disk_offset + prim.Total_size);
							}
							// The run's unallocated entries are removed later, since their space
							// has been handed to the file-system partitions.
							removes.AddRange(adjusts.Where(s => s.Partition_type == PartitionType.Unallocated));
							adjusts.Clear();
						}
					}
					adjusts.Clear();
				}
				else
				{
					adjusts.Add(part);
				}
			}

			// The last run has no partition after it to close it, so it is handled here under the
			// same rules.
			if (adjusts != null)
			{
				if (adjusts.Any(s => s.System_type == FileSystemType.NTFS || s.System_type == FileSystemType.FAT32) &&
					adjusts.Count != 1)
				{
					var offset = adjusts.FirstOrDefault().Disk_offset;
					var free = adjusts.Sum(s => s.Free_size);
					var ntfsparts = adjusts.Where(s => s.System_type == FileSystemType.NTFS || s.System_type == FileSystemType.FAT32);
					var used = ntfsparts.Sum(s => s.Used_size);
					foreach (var prim in ntfsparts)
					{
						prim.Disk_offset = offset;
						prim.Free_size = Math.Floor((prim.Used_size / used) * free);
						prim.Total_size = prim.Used_size + prim.Free_size;
						prim.Actual_size = (long) prim.Total_size;
						prim.IsOverLimit = prim.Free_size < (prim.Total_size * 0.1);
						offset = (long) (prim.Disk_offset + prim.Total_size);
					}
					removes.AddRange(adjusts.Where(s => s.Partition_type == PartitionType.Unallocated));
					adjusts.Clear();
				}
			}
			// Only unallocated entries are removed, so the allocated order is unchanged and the
			// earlier index still finds the same selected partition in the new list.
			removes.ForEach((s) => { disk.Partitions.Remove(s); });
			NewTask.TargetDisk.Partitions = new ObservableCollection<PartitionInfo>(disk.Partitions);
			PartitionInfo selected = NewTask.TargetDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated).ToList()[index];
			InitPartitions(NewTask, selected);
			_isChecking = false;
		}

		/// <summary>
		/// Applies slider edits of the target's FrontSize and BackSize to the target disk list,
		/// first for the front edge and then for the back edge. Any early return also clears
		/// _isFirstLoad, so only the first call after a selection with adjacent space is skipped.
		/// </summary>
		private void OnSpaceAdjustCompleted()
		{
			if (IsRefreshing || _isUpdating || IsConfirmed || _isFirstLoad)
			{
				_isFirstLoad = false;
				return;
			}
			var index = NewTask.TargetDisk.Partitions.IndexOf(NewTask.Target);
			var isFrontUnlocate = index > 0 &&
								  NewTask.TargetDisk.Partitions[index - 1].Partition_type ==
								  PartitionType.Unallocated;
			// FrontSize above FrontTotalSize means the target gave up space at its start: an
			// unallocated entry of the difference is inserted before it, and the target's offset
			// moves right by the same amount.
			if (NewTask.Target.EnableLeftSlide && NewTask.Target.FrontSize != FrontTotalSize)
			{
				if (NewTask.Target.FrontSize > FrontTotalSize)
				{
					if(!_isChecking)
					{
						IsCheckAdjust = false;
					}
					var frontsize = NewTask.Target.FrontSize - FrontTotalSize;
					var unlocate = NewTask.Target.DeepCopyAsUnallocated();
					// On MBR disks the new entry gets the unpartitioned origin type that matches a
					// primary or a logical target.
					if (NewTask.SourceDisk.Dpt_type == PartitionTableType.MBR)
					{
						if (NewTask.Target.Origin_partition_type == OriginPartitionType.PRIMARY)
						{
							unlocate.Origin_partition_type = OriginPartitionType.PRIMARY_UNPARTITIONED;
						}
						if (NewTask.Target.Origin_partition_type == OriginPartitionType.LOGICAL)
						{
							unlocate.Origin_partition_type = OriginPartitionType.EXTENDED_UNPARTITIONED;
						}
					}
					unlocate.IsRelated = true;
					unlocate.Total_size = frontsize;
					// The new entry starts right after the preceding partition, or at Constants.MB
					// when the target is first on the disk.
					unlocate.Disk_offset = index > 0
						? (long)(NewTask.TargetDisk.Partitions[index - 1].Disk_offset +
						   NewTask.TargetDisk.Partitions[index - 1].Total_size)
						: Constants.MB;
					// An unallocated neighbour in front is merged into the new entry, which takes
					// its offset, size and origin type; the old entry is removed. Example: a
					// neighbour of 5 at offset 1000 and a growth of 3 give one entry of 8 at
					// offset 1000.
					if (isFrontUnlocate)
					{
						var frontSource = NewTask.TargetDisk.Partitions[index - 1];
						unlocate.Disk_offset = frontSource.Disk_offset;
						unlocate.Total_size += frontSource.Total_size;
						unlocate.Origin_partition_type = frontSource.Origin_partition_type;
						var locate =
							NewTask.TargetDisk.Partitions.FirstOrDefault(
								p =>
									p.Disk_offset == frontSource.Disk_offset &&
									p.Partition_type == PartitionType.Unallocated);
						if (locate != null)
						{
							NewTask.TargetDisk.Partitions.Remove(locate);
						}
					}
					unlocate.Free_size = unlocate.Total_size;
					// The index is read again because the removal may have shifted the target one
					// place left.
					index = NewTask.TargetDisk.Partitions.IndexOf(NewTask.Target);
					NewTask.TargetDisk.Partitions.Insert(index, unlocate);
					FrontTotalSize = NewTask.Target.FrontSize;
					NewTask.Target.Disk_offset = NewTask.Target.Disk_offset + (long)frontsize;
					NewTask.Target.Free_size = NewTask.Target.Total_size - NewTask.Target.Used_size;
					NewTask.Target.Actual_size = (long)NewTask.Target.Total_size;
					NewTask.Target.IsOverLimit = NewTask.Target.Free_size < (NewTask.Target.Total_size * 0.1);
				}
				else
				{
					if (!_isChecking)
					{
						IsCheckAdjust = false;
					}
					var modifys = new List<PartitionInfo>();
					//减少unlocate中一部分
					var fsize = FrontTotalSize - NewTask.Target.FrontSize;
					double offset = fsize;
					for (int i = index - 1; i >= 0; i--)
					{
						var up = NewTask.TargetDisk.Partitions[i];
						if (up.Partition_type == PartitionType.Unallocated)
						{
							double minus = 0;
							// An entry with enough space keeps its offset and loses fsize from its
							// end; removing and reinserting it at i keeps the order while the
							// ObservableCollection reports the change.
							if (up.Total_size > fsize)
							{
								up.Total_size -= fsize;
								up.Actual_size = (long)up.Total_size;
								up.Free_size = up.Total_size;
								NewTask.TargetDisk.Partitions.Remove(up);
								NewTask.TargetDisk.Partitions.Insert(i, up);
								minus = fsize;
								foreach (var mp in modifys)
								{
									mp.Disk_offset -= (long)minus;
								}
								break;
							}
							// Otherwise the whole entry is consumed and the rest is taken further
							// left; since the walk goes downward, a removal at i skips no
							// unvisited entry.
							if (up.Total_size <= fsize)
							{
								NewTask.TargetDisk.Partitions.Remove(up);
								fsize -= up.Total_size;
								minus = up.Total_size;
							}
							// modifys holds every partition already passed between this entry and
							// the target, and each one moves left by the space taken here.
							foreach (var mp in modifys)
							{
								mp.Disk_offset -= (long)minus;
							}
						}
						modifys.Add(up);
					}
					FrontTotalSize = NewTask.Target.FrontSize;
                    // The target moves left by the full reduction, which is kept in offset because
                    // the loop consumes fsize.
                    NewTask.Target.Disk_offset = NewTask.Target.Disk_offset - (long)offset;
                    NewTask.Target.Free_size = NewTask.Target.Total_size - NewTask.Target.Used_size;
                    NewTask.Target.Actual_size = (long)NewTask.Target.Total_size;
                    NewTask.Target.IsOverLimit = NewTask.Target.Free_size < (NewTask.Target.Total_size * 0.1);
                }
			}
			// Re-read because the front step may have inserted or removed entries before the
			// target.
			index = NewTask.TargetDisk.Partitions.IndexOf(NewTask.Target);
			var isBackUanlocate = index < NewTask.TargetDisk.Partitions.Count - 1 && NewTask.TargetDisk.Partitions[index + 1].Partition_type == PartitionType.Unallocated;
			if (NewTask.Target.EnableRightSlide && NewTask.Target.BackSize != BackTotalSize)
			{
				// BackSize above BackTotalSize means the target shrank from its end: a new
				// unallocated entry of the difference is placed right after the target's end, and
				// the target's offset stays the same.
				if (NewTask.Target.BackSize > BackTotalSize)
				{
					if (!_isChecking)
					{
						IsCheckAdjust = false;
					}
					double backsize = NewTask.Target.BackSize - BackTotalSize;
					var unlocate = NewTask.Target.DeepCopyAsUnallocated();
					if (NewTask.SourceDisk.Dpt_type == PartitionTableType.MBR)
					{
						if (NewTask.Target.Origin_partition_type == OriginPartitionType.PRIMARY)
						{
							unlocate.Origin_partition_type = OriginPartitionType.PRIMARY_UNPARTITIONED;
						}
						if (NewTask.Target.Origin_partition_type == OriginPartitionType.LOGICAL)
						{
							unlocate.Origin_partition_type = OriginPartitionType.EXTENDED_UNPARTITIONED;
						}
					}
					unlocate.IsRelated = true;
					unlocate.Total_size = backsize;
					unlocate.Disk_offset = index < NewTask.TargetDisk.Partitions.Count() ?
						(long)(NewTask.TargetDisk.Partitions[index].Disk_offset +
						NewTask.TargetDisk.Partitions[index].Total_size) : (long)(1024.0 * 1024);
					// A following unallocated neighbour is merged by adding its size and removing
					// it; the new entry keeps the offset right after the target.
					if (isBackUanlocate)
					{
						var backSource = NewTask.TargetDisk.Partitions[index + 1];
						unlocate.Total_size += backSource.Total_size;
						var location = NewTask.TargetDisk.Partitions.FirstOrDefault(p => p.Disk_offset == backSource.Disk_offset &&
										  p.Partition_type == PartitionType.Unallocated);
						if (location != null)
						{
							NewTask.TargetDisk.Partitions.Remove(location);
						}
					}
					unlocate.Free_size = unlocate.Total_size;
					index = NewTask.TargetDisk.Partitions.IndexOf(NewTask.Target);
					NewTask.TargetDisk.Partitions.Insert(index + 1, unlocate);
					BackTotalSize = NewTask.Target.BackSize;
					NewTask.Target.Disk_offset = NewTask.Target.Disk_offset;
					NewTask.Target.Free_size = NewTask.Target.Total_size - NewTask.Target.Used_size;
					NewTask.Target.Actual_size = (long)NewTask.Target.Total_size;
					NewTask.Target.IsOverLimit = NewTask.Target.Free_size < (NewTask.Target.Total_size * 0.1);
				}
				else
				{
					if (!_isChecking)
					{
						IsCheckAdjust = false;
					}
					var modifys = new List<PartitionInfo>();
					// BackSize below BackTotalSize means the target grows rightwards by bsize.
					// Example: BackTotalSize 20 and BackSize 12 give bsize 8, so a following entry
					// of 20 at offset X becomes 12 at X+8.
					var bsize = BackTotalSize - NewTask.Target.BackSize;
					for (int i = index + 1; i < NewTask.TargetDisk.Partitions.Count; i++)
					{
						var down = NewTask.TargetDisk.Partitions[i];
						if (down.Partition_type == PartitionType.Unallocated)
						{
							double plus = 0;
							if (down.Total_size > bsize)
							{
								down.Disk_offset += (long)bsize;
								down.Total_size -= bsize;
								down.Actual_size = (long)down.Total_size;
								down.Free_size = down.Total_size;
								NewTask.TargetDisk.Partitions.Remove(down);
								NewTask.TargetDisk.Partitions.Insert(i, down);
								plus = bsize;
								foreach (var mp in modifys)
								{
									mp.Disk_offset += (long)plus;
								}
								break;
							}
							// The whole entry is consumed; i -= 1 makes up for the removal, so the
							// entry that slides into position i is visited next.
							if (down.Total_size <= bsize)
							{
								NewTask.TargetDisk.Partitions.Remove(down);
								i -= 1;
								bsize -= down.Total_size;
								plus = down.Total_size;
							}
							// Partitions already passed between the target and this entry move
							// right by the space taken here.
							foreach (var mp in modifys)
							{
								mp.Disk_offset += (long)plus;
							}
						}
						modifys.Add(down);
					}
					NewTask.Target.Free_size = NewTask.Target.Total_size - NewTask.Target.Used_size;
					NewTask.Target.Actual_size = (long)NewTask.Target.Total_size;
					NewTask.Target.IsOverLimit = NewTask.Target.Free_size < (NewTask.Target.Total_size * 0.1);
					BackTotalSize = NewTask.Target.BackSize;
				}
			}
		}

		/// <summary>
		/// For MBR disks only, trims each unallocated entry away from neighbours that lie within 32
		/// KiB of it and sets its origin type from the source partition's type and from its
		/// neighbours.
		/// </summary>
		private void ChangeMbrUnallocatePart()
		{
			if (NewTask.SourceDisk.Dpt_type == PartitionTableType.MBR)
			{
				// ToList takes a snapshot of the unallocated entries, while positions are read
				// from the live list.
				foreach (PartitionInfo tempPar in NewTask.TargetDisk.Partitions.Where(p => p.Partition_type == PartitionType.Unallocated).ToList())
				{
					int parIndex = NewTask.TargetDisk.Partitions.IndexOf(tempPar);
					PartitionInfo frontPartition = null;
					PartitionInfo nextPartition = null;

					if (parIndex > 0)
					{
						frontPartition = NewTask.TargetDisk.Partitions[parIndex - 1];
						// Example: the previous partition ends exactly where this entry starts,
						// and end + 32 KiB is past that start, so the start moves up 1 MiB and the
						// size shrinks by Constants.MB.
						if (frontPartition.Disk_offset + frontPartition.Total_size + 32 * 1024.0 > tempPar.Disk_offset)
						{
							tempPar.Disk_offset = tempPar.Disk_offset + 1024 * 1024;
							tempPar.Total_size = tempPar.Total_size - Constants.MB;
						}
					}

					if (parIndex < NewTask.TargetDisk.Partitions.Count - 1)
					{
						nextPartition = NewTask.TargetDisk.Partitions[parIndex + 1];
						if (tempPar.Disk_offset + tempPar.Total_size + 32 * 1024.0 > nextPartition.Disk_offset)
						{
							tempPar.Total_size = tempPar.Total_size - Constants.MB;
						}
					}
					tempPar.Free_size = tempPar.Total_size;
					// For a logical source, NONE becomes extended-unpartitioned, logical
					// neighbours on both sides keep it extended, and a primary neighbour on either
					// side, checked last, makes it primary-unpartitioned.
					if (NewTask.Source.Origin_partition_type == OriginPartitionType.LOGICAL)
					{
						if (tempPar.Origin_partition_type == OriginPartitionType.NONE)
						{
							tempPar.Origin_partition_type = OriginPartitionType.EXTENDED_UNPARTITIONED;
						}
						if (frontPartition != null && (frontPartition.Origin_partition_type == OriginPartitionType.LOGICAL || frontPartition.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED))
						{
							if (nextPartition != null && (nextPartition.Origin_partition_type == OriginPartitionType.LOGICAL ||
								nextPartition.Origin_partition_type == OriginPartitionType.EXTENDED_UNPARTITIONED))
							{
								tempPar.Origin_partition_type = OriginPartitionType.EXTENDED_UNPARTITIONED;
							}
						}
						if ((frontPartition != null && (frontPartition.Origin_partition_type == OriginPartitionType.PRIMARY ||
							frontPartition.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED)) ||
							(nextPartition != null && (nextPartition.Origin_partition_type == OriginPartitionType.PRIMARY ||
							nextPartition.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED)))
						{
							tempPar.Origin_partition_type = OriginPartitionType.PRIMARY_UNPARTITIONED;
						}
					}
					// For a primary source, an entry that is primary, primary-unpartitioned or
					// NONE ends up primary-unpartitioned.
					if (NewTask.Source.Origin_partition_type == OriginPartitionType.PRIMARY && (tempPar.Origin_partition_type == OriginPartitionType.PRIMARY ||
						tempPar.Origin_partition_type == OriginPartitionType.PRIMARY_UNPARTITIONED))
					{
						tempPar.Origin_partition_type = OriginPartitionType.PRIMARY_UNPARTITIONED;
					}
					if (NewTask.Source.Origin_partition_type == OriginPartitionType.PRIMARY && tempPar.Origin_partition_type == OriginPartitionType.NONE)
					{
						//如果unnoallo为NONE，合并为主分区
						tempPar.Origin_partition_type = OriginPartitionType.PRIMARY_UNPARTITIONED;
					}
				}
			}
		}
		protected override void OnConfirm()
        {
            // Treated as a cancel when the target keeps its size and offset and both disks list
            // the same number of entries.
            if (NewTask.Target.Total_size == NewTask.Source.Total_size && NewTask.Target.Disk_offset == NewTask.Source.Disk_offset
                && NewTask.SourceDisk.Partitions.Count() == NewTask.TargetDisk.Partitions.Count())
            {
                base.OnCancel();
				return;
			}
            // Set before the layout changes; from here on OnSpaceAdjustCompleted does nothing.
            IsConfirmed = true;
            // MBR trimming and DeleteUnallocated8M run before base.OnConfirm, and the revise list
            // is built afterwards from the final target list.
            ChangeMbrUnallocatePart();
            DeleteUnallocated8M();
            base.OnConfirm();
            NewTask.ResizePartCollection = ConvertResizeToRevise(NewTask);
            NewTask.IsCheckAdjust = IsCheckAdjust;
        }

        /// <summary>
        /// Turns the differences between source and target into an ordered list of moves, where a
        /// move is emitted only once its old and new extents overlap no other partition at that
        /// partition's current position. Example: A at 0–100 growing to 0–150 and B at 100–200
        /// moving to 150–250; A is blocked by B's old start, B is free, and the next pass frees A,
        /// so B comes first.
        /// </summary>
        public List<RevisePartInfo> ConvertResizeToRevise(TaskInfo task)
        {
            List<RevisePartInfo> revisePartCollection = new List<RevisePartInfo>();
            // srcPartList starts as the source layout and is updated as moves are applied;
            // srcOriginalPartList maps each target partition to its source counterpart by
            // position; oldParts holds the moves not yet applied.
            List<PartitionInfo> srcPartList = new List<PartitionInfo>(task.SourceDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated));
            List<PartitionInfo> srcOriginalPartList = new List<PartitionInfo>(task.TargetDisk.Partitions.Where(s => s.Partition_type != PartitionType.Unallocated));
            var oldParts = new List<PartitionInfo>(task.TargetDisk.Partitions.Where(p => p.Partition_type != PartitionType.Unallocated));
            int partCount = task.TargetDisk.Partitions.Count;
            // At most one pass per target entry; a partition still blocked after the last pass
            // gets no entry.
            for (int partIndex = 0; partIndex < partCount; partIndex++)
            {
				if (oldParts == null || !oldParts.Any())
					break;
                List<PartitionInfo> changedPart = new List<PartitionInfo>();
                foreach (PartitionInfo part in oldParts)
                {
                    PartitionInfo newPart = part;
                    int index = srcOriginalPartList.IndexOf(part);
                    PartitionInfo oldPartition = srcPartList[index];
                    // The span runs from the lower start to the higher end, inclusive, of the old
                    // and new extents.
                    var startOffest = oldPartition.Disk_offset > newPart.Disk_offset ? newPart.Disk_offset : oldPartition.Disk_offset;
                    var endOffest = (oldPartition.Disk_offset + oldPartition.Total_size) >
                        (newPart.Disk_offset + newPart.Total_size)
                        ? (oldPartition.Disk_offset + oldPartition
                              .Total_size - 1)
                        : (newPart.Disk_offset + newPart.Total_size - 1);
                    // Blocked if another partition starts strictly inside the span or ends within
                    // it.
                    if (!srcPartList.Where(s => s != oldPartition).Any(
                        t =>
                            (t.Disk_offset > startOffest && t.Disk_offset < endOffest)
                            || ((t.Disk_offset + t.Total_size - 1) >= startOffest && (t.Disk_offset + t.Total_size - 1) <= endOffest)
                       ))
                    {
						//确保中间未分分区插入到对应的位置
						var oldindex = srcPartList.IndexOf(oldPartition);
						srcPartList.Remove(oldPartition);
						if (oldindex > (srcPartList.Count - 1))
						{
							srcPartList.Add(newPart);
						}
						else if (oldindex < 0)
						{
							oldindex = 0;
							srcPartList.Insert(oldindex, newPart);
						}
						else
						{
							srcPartList.Insert(oldindex, newPart);
						}
						// An entry is emitted only if the offset or the size actually changed.
						if (oldPartition.Disk_offset != newPart.Disk_offset || oldPartition.Total_size != newPart.Total_size)
                        {
                            revisePartCollection.Add(new RevisePartInfo()
                            {
                                Volume_id = part.Device_id,
                                Filesys_type = part.System_type,
                                Source_part_size = oldPartition.Total_size,
                                Source_start_offset = oldPartition.Disk_offset,
                                Target_part_size = newPart.Total_size,
                                Target_start_offset = newPart.Disk_offset,
                                Target_part_letter = newPart.Mount_point,
                                Target_part_label = newPart.Name,
                                IsCurrProgress = oldPartition.IsExistCurrentProcess(),
                                Is_Set_Vmemory = oldPartition.Is_set_Vmemory
                            });
                            // Raises a FAT32 block size that is too small for the new size: a
                            // block of 4096 gives 8 × 68719476736 = 549755813888, so a target of
                            // 600000000000, being under 1 TiB, gets 8 KiB.
                            if (newPart.System_type == FileSystemType.FAT32 && ((newPart.Block_size / 512 * 68719476736L) < newPart.Total_size))
                            {
                                newPart.Block_size = newPart.Total_size > (1 * 1024.0 * 1024.0 * 1024.0 * 1024.0) ? (64 * 1024L) : (8 * 1024L);
                            }
                        }
                    }
                    else
                    {
                        // Deferred to the next pass, after other moves may have cleared the span.
                        changedPart.Add(part);
                    }
                }

                oldParts = changedPart;
            }
            return revisePartCollection;
        }
    }
}
