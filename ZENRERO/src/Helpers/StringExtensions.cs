namespace ZENRERO.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// Drops the characters that cannot go inside an OData string literal of a query string:
        /// the quote ends the literal, &amp; splits the query and % starts an escape. The result is
        /// unchanged by a second call, so a search word cleaned once can be cleaned again.
        /// </summary>
        public static string ReplaceSpecialCharacters(this string text)
        {
            return text?.Replace("'", "").Replace("&", "").Replace("%", "");
        }
    }
}
