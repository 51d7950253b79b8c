/*
 * Maps each eLang value to that language's text for one entry.
 */
using System.Collections.Generic;

public class LocalizeDB
{
    public Dictionary<eLang, string> Word = new Dictionary<eLang, string>();
}
