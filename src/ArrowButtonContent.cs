using System;
using CaltaTix.Legion.Dom;

/// <summary>
/// One choice of an ArrowButton: the name the code reads, the text shown for it and, for a map
/// picker, the map it stands for.
/// </summary>
[Serializable]
public class ArrowButtonContent
{
    public string Name;
    public string DisplayName;
    public Map Map;
}
