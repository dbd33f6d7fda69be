// Stand-in for the maker's registration library (CommonRegister.ViewModels): the registered user's
// info.
namespace CommonRegister.ViewModels
{
    /// <summary>
    ///     Registered user.
    /// </summary>
    public class RegisterInfoModel
    {
        /// <summary>
        ///     The user's e-mail address.
        /// </summary>
        public string email { get; set; }
    }
}
