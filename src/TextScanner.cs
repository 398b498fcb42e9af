using System;
using System.Text.RegularExpressions;

/// <summary>
/// Finds markup in downloaded pages for the end-of-day scrapers. Tags are named without their
/// angle brackets and matched ignoring case; every search answers -1 when nothing is found.
/// </summary>
internal sealed class TextScanner
{
    private TextScanner()
    {
    }

    /// <summary>
    /// The index just past the first opening tag in text, where the element's content starts.
    /// </summary>
    internal static int FindTag(string tag, string text)
    {
        int index = IndexOf(text, "<" + tag.Trim('<', '>'), 0);
        if (index < 0)
        {
            return -1;
        }
        int end = text.IndexOf('>', index);
        return end < 0 ? -1 : end + 1;
    }

    /// <summary>
    /// The index of the closing tag that ends the element whose content text starts, with depth
    /// elements of the same tag already open inside it; nested elements of that tag are skipped.
    /// </summary>
    internal static int FindTag(string tag, string text, int depth)
    {
        string open = "<" + tag.Trim('<', '>');
        string close = "</" + tag.Trim('<', '>');
        int position = 0;
        while (true)
        {
            int nextOpen = IndexOf(text, open, position);
            int nextClose = IndexOf(text, close, position);
            if (nextClose < 0)
            {
                return -1;
            }
            if (nextOpen >= 0 && nextOpen < nextClose)
            {
                depth++;
                position = nextOpen + 1;
            }
            else if (depth == 0)
            {
                return nextClose;
            }
            else
            {
                depth--;
                position = nextClose + 1;
            }
        }
    }

    /// <summary>
    /// The index just past the first closing tag in text.
    /// </summary>
    internal static int FindTagEnd(string tag, string text)
    {
        int index = IndexOf(text, "</" + tag.Trim('<', '>'), 0);
        if (index < 0)
        {
            return -1;
        }
        int end = text.IndexOf('>', index);
        return end < 0 ? -1 : end + 1;
    }

    /// <summary>
    /// The text with every tag removed.
    /// </summary>
    internal static string StripTags(string text)
    {
        return Regex.Replace(text, "<[^>]*>", string.Empty);
    }

    /// <summary>
    /// The index just past the first occurrence of marker, where the block it opens starts.
    /// </summary>
    internal static int FindStart(string marker, string text)
    {
        int index = IndexOf(text, marker, 0);
        return index < 0 ? -1 : index + marker.Length;
    }

    /// <summary>
    /// The index of the first occurrence of marker, where the block before it ends.
    /// </summary>
    internal static int FindEnd(string marker, string text)
    {
        return IndexOf(text, marker, 0);
    }

    /// <summary>
    /// The text between the first occurrence of marker and the next '>', such as the attributes
    /// of a tag; empty when the marker is not found.
    /// </summary>
    internal static string ExtractValue(string marker, string text)
    {
        int start = FindStart(marker, text);
        if (start < 0)
        {
            return string.Empty;
        }
        int end = text.IndexOf('>', start);
        return end < 0 ? text.Substring(start) : text.Substring(start, end - start);
    }

    private static int IndexOf(string text, string value, int start)
    {
        if (start > text.Length)
        {
            return -1;
        }
        return text.IndexOf(value, start, StringComparison.OrdinalIgnoreCase);
    }
}
