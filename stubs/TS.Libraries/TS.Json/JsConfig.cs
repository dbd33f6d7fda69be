// Stand-in for the maker's JSON library (TS.Json): its process-wide serialisation settings. The
// program's own serialiser reads them.
namespace TS.Json
{
    /// <summary>
    ///     Process-wide JSON settings.
    /// </summary>
    public static class JsConfig
    {
        /// <summary>
        ///     Write members whose value is null.
        /// </summary>
        public static bool IncludeNullValues { get; set; }

        /// <summary>
        ///     Write enums as their integer values.
        /// </summary>
        public static bool TreatEnumAsInteger { get; set; }
    }
}
