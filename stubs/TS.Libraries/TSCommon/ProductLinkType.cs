// Stand-in for the maker's common library (TSCommon): the product web links the program opens.
namespace TSCommon
{
    /// <summary>
    ///     A product web link; its address is the setting "Link.&lt;name&gt;".
    /// </summary>
    public enum ProductLinkType
    {
        OfficialWebSite,
        CompatibilityNotArrow,
        ChannelNotArrow,
        HelpCenter,
        HelpPage
    }
}
