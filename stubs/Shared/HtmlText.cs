// Shared by the stand-ins that show or print HTML without a browser engine (the HTML-to-PDF
// converter and the HTML panel): the text of an HTML document, with line breaks where the
// blocks and <br> tags put them. HtmlAgilityPack parses it.
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;

namespace Stubs.Shared
{
    internal static class HtmlText
    {
        private static readonly Regex sBlock = new Regex("^(p|div|br|tr|li|h[1-6]|table|ul|ol|blockquote|pre|hr)$");

        internal static string ToPlain(string inHtml)
        {
            if (string.IsNullOrEmpty(inHtml))
                return "";
            // text without tags is kept line for line
            if (!Regex.IsMatch(inHtml, @"<\s*[a-zA-Z!/]"))
                return inHtml.Replace("\r\n", "\n");

            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(inHtml);
            StringBuilder sb = new StringBuilder();
            Walk(doc.DocumentNode, sb);
            string text = Regex.Replace(sb.ToString(), "[ \t]*\n[ \t]*", "\n");
            return Regex.Replace(text, "\n{3,}", "\n\n").Trim();
        }

        private static void Walk(HtmlNode inNode, StringBuilder inOut)
        {
            foreach (HtmlNode n in inNode.ChildNodes)
            {
                string name = n.Name.ToLowerInvariant();
                if (n.NodeType == HtmlNodeType.Comment || name == "script" || name == "style" || name == "head")
                    continue;
                if (n.NodeType == HtmlNodeType.Text)
                {
                    inOut.Append(Regex.Replace(WebUtility.HtmlDecode(n.InnerText), @"\s+", " "));
                    continue;
                }
                bool block = sBlock.IsMatch(name);
                if (block)
                    inOut.Append('\n');
                if (name == "td" || name == "th")
                    inOut.Append(' ');
                Walk(n, inOut);
                if (block && name != "br")
                    inOut.Append('\n');
            }
        }
    }
}
