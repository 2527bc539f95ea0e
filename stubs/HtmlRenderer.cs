// Stand-in for the browser engine that lays out and draws HTML pages, which cannot be had here.
// It sets the text without its tags in fixed character cells, a line for each block element or
// <br>, and draws the page as an enhanced metafile of a header record and an end record.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

internal static class HtmlRenderer {
    internal const int CellWidth = 8;
    internal const int CellHeight = 16;

    private static readonly Regex Tag = new Regex(@"</?([A-Za-z0-9]*)[^>]*>");

    private static readonly HashSet<string> BlockElements = new HashSet<string> {
        "address", "blockquote", "body", "div", "dl", "dt", "dd", "form", "h1", "h2", "h3", "h4", "h5", "h6",
        "hr", "li", "ol", "p", "pre", "table", "tr", "ul"
    };

    /// <summary>
    /// The page is as wide as its longest line and as high as its lines, one cell at the least.
    /// </summary>
    internal static void LayOut(string html, out int width, out int height) {
        var lines = new List<string>();
        var line = new StringBuilder();
        int position = 0;

        foreach (Match tag in Tag.Matches(html)) {
            line.Append(html, position, tag.Index - position);
            position = tag.Index + tag.Length;

            string name = tag.Groups[1].Value.ToLowerInvariant();

            if (name == "br" || BlockElements.Contains(name)) {
                EndLine(lines, line, name == "br");
            }
        }

        line.Append(html, position, html.Length - position);
        EndLine(lines, line, false);

        int columns = 1;

        foreach (string text in lines) {
            columns = Math.Max(columns, text.Length);
        }

        width = columns * CellWidth;
        height = Math.Max(1, lines.Count) * CellHeight;
    }

    /// <summary>
    /// White space folds to one space. A block element ends a line that has text; a br ends one
    /// even when it is empty.
    /// </summary>
    private static void EndLine(List<string> lines, StringBuilder line, bool always) {
        string text = Regex.Replace(line.ToString(), @"\s+", " ").Trim();

        line.Clear();

        if (text.Length != 0 || always) {
            lines.Add(text);
        }
    }

    /// <summary>
    /// A header record whose bounds are the page in pixels and whose frame is the page in 0.01 mm
    /// at 96 dots per inch, on a 1920 by 1080 pixel reference device, then the end record.
    /// </summary>
    internal static byte[] DrawEnhMetaFile(int width, int height) {
        const int HeaderSize = 108;
        const int EndSize = 20;

        using (var stream = new MemoryStream())
        using (var writer = new BinaryWriter(stream)) {
            writer.Write(1);
            writer.Write(HeaderSize);
            WriteRect(writer, width - 1, height - 1);
            WriteRect(writer, width * 2540 / 96 - 1, height * 2540 / 96 - 1);
            writer.Write(0x464D4520);
            writer.Write(0x10000);
            writer.Write(HeaderSize + EndSize);
            writer.Write(2);
            writer.Write((short)1);
            writer.Write((short)0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(1920);
            writer.Write(1080);
            writer.Write(508);
            writer.Write(286);
            writer.Write(0);
            writer.Write(0);
            writer.Write(0);
            writer.Write(508000);
            writer.Write(285750);

            writer.Write(14);
            writer.Write(EndSize);
            writer.Write(0);
            writer.Write(16);
            writer.Write(EndSize);
            writer.Flush();

            return stream.ToArray();
        }
    }

    private static void WriteRect(BinaryWriter writer, int right, int bottom) {
        writer.Write(0);
        writer.Write(0);
        writer.Write(right);
        writer.Write(bottom);
    }
}
