using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// List of names that is written as one separated string.
/// </summary>
sealed internal partial class DelimitedList
{
    public bool sortEnabled = true;
    public char separator = ',';
    public List<String> items = new List<String>();

    public DelimitedList() { }
    public DelimitedList(string separatedString)
    { ImportString(separatedString); }
    public DelimitedList(List<String> list)
    { items = list; }

    /// <summary>
    /// Fills the list from a separated string, the reverse of ToString; empty pieces, such as the
    /// one after a trailing separator, are no items.
    /// </summary>
    public void ImportString(string separatedString)
    {
        items.AddRange(separatedString.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>
    /// Sorting changes the order of items in place, so the list keeps the sorted order after this
    /// call.
    /// </summary>
    public override String ToString()
    {
        StringBuilder buff = new StringBuilder();
        if (sortEnabled)
            items.Sort();
        foreach (String item in items)
        {
            buff.Append(item);
            buff.Append(separator);
        }
        // Example: items "B", "A" with ',' give "A,B"; an empty list gives an empty string.
        if (buff.Length > 0) // remove trailing separator
            buff.Remove(buff.Length - 1, 1);
        return buff.ToString();
    }
}
