// Stand-in for the maker's native register wrapper (DllWrapper.Register): results of a register
// attempt.
namespace DllWrapper.Register
{
    /// <summary>
    ///     Result of a register attempt.
    /// </summary>
    public enum RegisterResult
    {
        REGISTER_RESULT_SUCCESS,
        REGISTER_RESULT_CODE_INVALID,
        REGISTER_RESULT_EXPIRE,
        REGISTER_RESULT_PC_LIMITED,
        REGISTER_RESULT_BLACKLIST,
        REGISTER_RESULT_NO_BUY_ITEM
    }
}
