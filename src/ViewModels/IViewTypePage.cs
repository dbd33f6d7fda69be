namespace WindowsPartitionManager.ViewModels
{
    /// <summary>
    /// What the window reads from a page whose view model this program does not hold (files
    /// backup, system migration, partition recovery): the view the page is on.
    /// </summary>
    public interface IViewTypePage<TViewType>
    {
        TViewType ViewType { get; }
    }
}
