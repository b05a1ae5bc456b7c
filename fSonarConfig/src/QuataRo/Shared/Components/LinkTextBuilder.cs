using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace QuataRo.Shared.Components
{
	public static class LinkTextBuilder
	{
		/// <summary>
		/// Sets the label's text; each part in [brackets] becomes a link (brackets removed), its text
		/// as the link data.
		/// </summary>
		public static void SetLinkText(LinkLabel label, string text)
		{
			var sb = new StringBuilder();
			var links = new List<LinkLabel.Link>();
			int i = 0;
			while (i < text.Length)
			{
				int open = text.IndexOf('[', i), close = open < 0 ? -1 : text.IndexOf(']', open);
				if (close < 0)
				{
					sb.Append(text, i, text.Length - i);
					break;
				}
				sb.Append(text, i, open - i);
				string part = text.Substring(open + 1, close - open - 1);
				links.Add(new LinkLabel.Link(sb.Length, part.Length, part));
				sb.Append(part);
				i = close + 1;
			}
			label.Text = sb.ToString();
			label.Links.Clear();
			links.ForEach(l => label.Links.Add(l));
		}
	}
}
