/*
 * Stand-in for ColorCode 1.x's CodeColorizer, which the served ColorCode.HTML 2.x no longer has:
 * Colorize hands the code on to ColorCode.HTML's HtmlFormatter and returns its HTML.
 */
namespace ColorCode
{
    public class CodeColorizer
    {
        public string Colorize(string sourceCode, ILanguage language)
        {
            return new HtmlFormatter().GetHtmlString(sourceCode ?? string.Empty, language);
        }
    }
}
