using System;
using System.Collections.Generic;
using System.Globalization;

namespace Sollano.Framework.IO
{
  /// <summary>
  /// Compares names with the current culture's rules, with or without case.
  /// </summary>
  public class CaseCultureStringComparer : IComparer<string>, IEqualityComparer<string>
  {
    private readonly StringComparer _comparer;

    /// <summary>
    /// Create a comparer
    /// </summary>
    /// <param name="caseSensitive">false to ignore case</param>
    public CaseCultureStringComparer(bool caseSensitive)
    {
      _comparer = StringComparer.Create(CultureInfo.CurrentCulture, !caseSensitive);
    }

    public int Compare(string x, string y)
    {
      return _comparer.Compare(x, y);
    }

    public bool Equals(string x, string y)
    {
      return _comparer.Equals(x, y);
    }

    public int GetHashCode(string obj)
    {
      return _comparer.GetHashCode(obj);
    }
  }
}
