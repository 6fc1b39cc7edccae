/*
 * Matches a string against a pattern in which '*' stands for any run of characters and '?' for
 * exactly one. It can ignore case by lowercasing both strings in the given culture.
 */
using System;
using System.Globalization;

namespace Sollano.Framework.IO
{
  public static class PathUtilities
  {
    private static char[] Wildcards = new char[] { '*', '?'};

    public static bool Matches(string value, string pattern, bool caseSensitive, CultureInfo culture)
    {
      if (string.IsNullOrEmpty(pattern))
      {
        throw new ArgumentNullException("pattern can't be null or empty.");
      }

      if (!caseSensitive)
      {
        pattern = pattern.ToLower(culture);
        value = value.ToLower(culture);
      }

      // With no wildcard, the match is plain string equality.
      if (pattern.IndexOfAny(Wildcards) == -1)
      {
        return value == pattern;
      }

      int valueIdx = 0, patternIdx = 0;
      // Consumes the prefix before the first '*' one character at a time.
      while (valueIdx < value.Length && patternIdx < pattern.Length && pattern[patternIdx] != '*')
      {
        if (pattern[patternIdx] != value[valueIdx] && pattern[patternIdx] != '?')
        {
          return false;
        }

        valueIdx++;
        patternIdx++;
      }

      // If the whole pattern was consumed, it held no '*', so the lengths must agree: "a?c"
      // matches "abc" but not "abcd".
      if (patternIdx == pattern.Length)
      {
        return value.Length == pattern.Length;
      }

      int star = 0, startingValueIdx = 0;

      while (valueIdx < value.Length)
      {
        if (patternIdx < pattern.Length && pattern[patternIdx] == '*')
        {
          patternIdx++;

          if (patternIdx >= pattern.Length)
          {
            return true;
          }

          // Remembers where the pattern resumes after this star, and the next value position to
          // retry from if the following run fails.
          star = patternIdx;
          startingValueIdx = valueIdx + 1;
          continue;
        }

        if (patternIdx < pattern.Length && (pattern[patternIdx] == value[valueIdx] || pattern[patternIdx] == '?'))
        {
          valueIdx++;
          patternIdx++;
          continue;
        }

        // Backtracks to just after the star, one character further into value. For "*b" on "ab",
        // 'b' fails against 'a', then the retry at index 1 matches.
        patternIdx = star;
        valueIdx = startingValueIdx++;
      }

      // Trailing stars match the empty remainder of value.
      while (patternIdx < pattern.Length && pattern[patternIdx] == '*')
      {
        patternIdx++;
      }

      return patternIdx >= pattern.Length;
    }
  }
}
