// Stand-in for the maker's base library (TS.Base): the logger interface the program hands to the
// other libraries, and its levels.
namespace TS.Base
{
    /// <summary>
    ///     Log levels of ILogBase.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }

    /// <summary>
    ///     A logger the libraries write through.
    /// </summary>
    public interface ILogBase
    {
        /// <summary>
        ///     Writes the message at the level.
        /// </summary>
        void Log(object msgObj, LogLevel level = LogLevel.Info);
    }
}
