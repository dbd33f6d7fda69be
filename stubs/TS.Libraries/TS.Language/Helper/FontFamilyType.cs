// Stand-in for the maker's language library (TS.Language.Helper): the font families the
// interface switches between by language.
namespace TS.Language.Helper
{
    /// <summary>
    ///     Font family used for the interface text.
    /// </summary>
    public enum FontFamilyType
    {
        Poppins,
        MicrosoftYaHei
    }
}
