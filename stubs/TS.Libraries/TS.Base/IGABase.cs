// Stand-in for the maker's base library (TS.Base): the marker interface of the program's analytics
// reporter. The program never calls through it.
namespace TS.Base
{
    /// <summary>
    ///     Implemented by the program's analytics reporter.
    /// </summary>
    public interface IGABase
    {
    }
}
