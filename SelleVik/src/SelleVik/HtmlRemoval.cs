namespace SelleVik
{
    public static class HtmlRemoval
    {
        /// <summary>
        /// Drops every &lt;...&gt; tag in one pass over the characters, e.g. "&lt;b&gt;Acme&lt;/b&gt; GmbH"
        /// gives "Acme GmbH".
        /// </summary>
        public static string StripTagsCharArray(string source)
        {
            char[] result = new char[source.Length];
            int length = 0;
            bool inside = false;
            foreach (char c in source)
            {
                if (c == '<')
                {
                    inside = true;
                }
                else if (c == '>')
                {
                    inside = false;
                }
                else if (!inside)
                {
                    result[length++] = c;
                }
            }
            return new string(result, 0, length);
        }
    }
}
