/*
 * Helpers that work on raw memory of tokenizer, string, iterator and file-position structures
 * through fixed byte offsets. The tokenizer keeps a length, a start index and an end index in its
 * first twelve bytes, with flag bytes 72 to 74 changing how NextToken picks the next span. Two of
 * the setters call Reset when their flag changes, so they should be used before tokenizing. The
 * other methods loop over Find or FindFirstOf to replace text, compare iterators and strings, and
 * forward to the C runtime conversion functions.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Layout used here: int length at 0, start at 4, end at 8, an error byte at 12, the source
    /// wstring at 16 and the delimiter wstring at 44. Example with source "a,b", delimiters ",",
    /// length 3 and end 1 after the first token: start becomes 2, FindFirstOf finds nothing, and if
    /// byte 74 is clear the end becomes 3, giving the token "b".
    /// </summary>
    internal static unsafe StringTokenizerW* NextToken(StringTokenizerW* tokenizer, int unused)
    {
        byte* fields = (byte*)tokenizer;
        int* length = (int*)fields;
        int* start = (int*)(fields + 4);
        int* end = (int*)(fields + 8);
        // The error byte is set here but the method does not return, so the steps below still run.
        if (*start < 0 || *end < 0 || *end >= *length)
        {
            *(sbyte*)(fields + 12) = 1;
        }
        std.wstring* source = (std.wstring*)(fields + 16);
        std.wstring* delimiters = (std.wstring*)(fields + 44);
        // Byte 73 is the skip-empty-tokens switch set by SetSkipEmptyTokens; when on, the next
        // start comes from FindFirstNotOf searching past the delimiter instead of taking the character right
        // after it.
        if (fields[73] != 0)
        {
            *start = (int)FindFirstNotOf(source, delimiters, (uint)(*end + 1));
        }
        else
        {
            *start = *end + 1;
        }
        if (*start >= 0 && *start < *length)
        {
            *end = (int)FindFirstOf(source, delimiters, (uint)*start);
            // When byte 74 is set, a search with no delimiter leaves end at the raw result instead
            // of the length.
            if ((*end < 0 || *end > *length) && fields[74] == 0)
            {
                *end = *length;
            }
        }
        else
        {
            *end = *length;
        }
        return tokenizer;
    }

    internal static unsafe StringTokenizerW* SetIncludeDelimiters(StringTokenizerW* tokenizer, [MarshalAs(UnmanagedType.U1)] bool enable)
    {
        // The tokenizer is reset only when the flag changes, so setting the same value
        // again keeps the current position.
        if (*((byte*)tokenizer + 72) != (enable ? 1 : 0))
        {
            *(bool*)((byte*)tokenizer + 72) = enable;
            Reset(tokenizer);
        }
        return tokenizer;
    }

    /// <summary>
    /// Unlike the other two setters, this one never resets, so it takes effect on the next
    /// NextToken call.
    /// </summary>
    internal static unsafe StringTokenizerW* SetSkipEmptyTokens(StringTokenizerW* tokenizer, [MarshalAs(UnmanagedType.U1)] bool enable)
    {
        *(bool*)((byte*)tokenizer + 73) = enable;
        return tokenizer;
    }

    /// <summary>
    /// The reset happens only when the value changes, as in SetIncludeDelimiters.
    /// </summary>
    internal static unsafe StringTokenizerW* SetRequireTerminator(StringTokenizerW* tokenizer, [MarshalAs(UnmanagedType.U1)] bool enable)
    {
        if (*((byte*)tokenizer + 74) != (enable ? 1 : 0))
        {
            *(bool*)((byte*)tokenizer + 74) = enable;
            Reset(tokenizer);
        }
        return tokenizer;
    }

    /// <summary>
    /// Searching resumes after the inserted text, so the replacement is never searched again.
    /// Example: text "aa", find "a", replace "ab" gives "aba" with position 2, then "abab" with
    /// position 4, and the result is 2.
    /// </summary>
    internal static unsafe int ReplaceAll(std.@string* text, std.@string* find, std.@string* replace)
    {
        int position = 0;
        int count = 0;
        while (true)
        {
            uint found = Find(text, find, (uint)position);
            // The loop stops when the search result equals npos.
            if (found == *npos)
            {
                break;
            }
            Replace(text, found, Size(find), replace);
            position = (int)(found + Size(replace));
            count++;
        }
        return count;
    }

    /// <summary>
    /// Each character of find counts as a separate target, and each match replaces exactly one
    /// character.
    /// </summary>
    internal static unsafe int ReplaceAllChars(std.@string* text, std.@string* find, std.@string* replace)
    {
        int position = 0;
        int count = 0;
        while (true)
        {
            uint found = FindFirstOf(text, find, (uint)position);
            if (found == *npos)
            {
                break;
            }
            Replace(text, found, 1u, replace);
            position = (int)(found + Size(replace));
            count++;
        }
        return count;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool LessNoCase(StringCompareNoCase* comparer, std.@string* one, std.@string* two)
    {
        // Compares the C strings with _mbsicmp and returns true when one sorts before two,
        // ignoring case.
        return _tcsicmp(CStr(one), CStr(two)) < 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorNotEqual(std.const_iterator* iterator, std.const_iterator* _Right)
    {
        return !IteratorEqual(iterator, _Right);
    }

    internal static unsafe std.iterator* IteratorIncrement(std.iterator* iterator)
    {
        Increment((std.const_iterator*)iterator);
        return iterator;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IteratorEqual(std.const_iterator* iterator, std.const_iterator* _Right)
    {
        // Unless the first int is -4, both iterators must be in the same container, or
        // _invalid_parameter_noinfo is called.
        if (*(int*)iterator != -4)
        {
            if (!HasContainer((std._Iterator_base_secure*)iterator) || !IsSameContainer((std._Iterator_base_secure*)iterator, (std._Iterator_base_secure*)_Right))
            {
                _invalid_parameter_noinfo();
            }
        }
        // Equality compares only the int stored at offset 4 of each iterator.
        return *(int*)((byte*)iterator + 4) == *(int*)((byte*)_Right + 4);
    }

    internal static unsafe uint CopyMultiByteToWide(char** _Dest, sbyte* _Source, uint _MaxCount)
    {
        // Dereferences the destination once and passes the count unchanged.
        return __insecure_mbstowcs(*_Dest, _Source, _MaxCount);
    }

    internal static unsafe uint CopyWideToMultiByte(sbyte** _Dest, char* _Source, uint _MaxCount)
    {
        return __insecure_wcstombs(*_Dest, _Source, _MaxCount);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsSameContainer(std._Iterator_base_secure* iterator, std._Iterator_base_secure* _Other)
    {
        // Containers count as the same when the first int of each iterator matches.
        return *(int*)iterator == *(int*)_Other;
    }

    internal static unsafe int _tcsicmp(sbyte* _String1, sbyte* _String2)
    {
        return _mbsicmp((byte*)_String1, (byte*)_String2);
    }

    internal static unsafe uint __insecure_mbstowcs(char* _Dest, sbyte* _Source, uint _MaxCount)
    {
        return mbstowcs(_Dest, _Source, _MaxCount);
    }

    internal static unsafe uint ConvertMultiByteToWide(char** _Dest, sbyte* _Source, uint _MaxCount)
    {
        return __insecure_mbstowcs(*_Dest, _Source, _MaxCount);
    }

    /// <summary>
    /// Stores the offset at 0, a 64-bit zero at 8 and defaultState at 16.
    /// </summary>
    internal static unsafe std.fpos* InitFilePosition(std.fpos* position, int _Off)
    {
        *(int*)position = _Off;
        *(long*)((byte*)position + 8) = 0L;
        *(int*)((byte*)position + 16) = defaultState;
        return position;
    }
}
