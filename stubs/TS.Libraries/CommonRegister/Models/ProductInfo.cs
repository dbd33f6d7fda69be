// Stand-in for the maker's registration library (CommonRegister.Models): the product description
// read from register.json for the register window. The program reads none of it.
namespace CommonRegister.Models
{
    /// <summary>
    ///     Product description for the register window.
    /// </summary>
    public class ProductInfo
    {
    }
}
