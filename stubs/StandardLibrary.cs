// Stand-in for the C++ standard library pieces that Module1 calls: std::string, std::wstring, the
// checked iterators, std::fpos, string::npos and fpos's default state. Texts live in unmanaged
// memory; the types keep their 32-bit sizes.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal unsafe struct wstring { internal char* text; internal int size; }

    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal unsafe struct @string { internal sbyte* text; internal int size; }

    // The container (0: none; -4: checks off), then the position.
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct const_iterator { internal int container; internal int position; }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct iterator { }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct _Iterator_base_secure { }

    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct fpos { }
}

internal unsafe partial class Module1
{
    internal static readonly uint* npos = (uint*)Marshal.AllocHGlobal(4);
    internal const int defaultState = 0;
    private static readonly Encoding latin1 = Encoding.GetEncoding(28591);

    static Module1()
    {
        *npos = uint.MaxValue;
    }

    internal static std.wstring* InitWideString(std.wstring* s, string text)
    {
        s->text = (char*)Marshal.StringToHGlobalUni(text);
        s->size = text.Length;
        return s;
    }

    internal static std.@string* InitString(std.@string* s, string text)
    {
        return Assign(s, Encoding.Default.GetBytes(text));
    }

    private static std.@string* Assign(std.@string* s, byte[] text)
    {
        s->text = (sbyte*)Marshal.AllocHGlobal(text.Length + 1);
        Marshal.Copy(text, 0, (IntPtr)s->text, text.Length);
        s->text[s->size = text.Length] = 0;
        return s;
    }

    // Each byte of a narrow text as one character.
    private static string Chars(std.@string* s)
    {
        return new string(s->text, 0, s->size, latin1);
    }

    private static string Chars(std.wstring* s)
    {
        return new string(s->text, 0, s->size);
    }

    internal static uint FindFirstNotOf(std.wstring* s, std.wstring* set, uint pos)
    {
        string chars = Chars(set);
        for (uint i = pos; i < s->size; i++)
        {
            if (chars.IndexOf(s->text[i]) < 0)
            {
                return i;
            }
        }
        return *npos;
    }

    internal static uint FindFirstOf(std.wstring* s, std.wstring* set, uint pos)
    {
        return pos < s->size ? (uint)Chars(s).IndexOfAny(Chars(set).ToCharArray(), (int)pos) : *npos;
    }

    internal static uint FindFirstOf(std.@string* s, std.@string* set, uint pos)
    {
        return pos < s->size ? (uint)Chars(s).IndexOfAny(Chars(set).ToCharArray(), (int)pos) : *npos;
    }

    internal static uint Find(std.@string* s, std.@string* what, uint pos)
    {
        return pos <= s->size ? (uint)Chars(s).IndexOf(Chars(what), (int)pos, StringComparison.Ordinal) : *npos;
    }

    internal static std.@string* Replace(std.@string* s, uint pos, uint count, std.@string* with)
    {
        // Remove throws when pos plus count runs past the end of the text, while
        // std::string::replace clamps count to what is left after pos.
        string text = Chars(s).Remove((int)pos, (int)count).Insert((int)pos, Chars(with));
        Marshal.FreeHGlobal((IntPtr)s->text);
        return Assign(s, latin1.GetBytes(text));
    }

    internal static uint Size(std.@string* s)
    {
        return (uint)s->size;
    }

    // c_str
    internal static sbyte* CStr(std.@string* s)
    {
        return s->text;
    }

    internal static bool HasContainer(std._Iterator_base_secure* iterator)
    {
        return *(int*)iterator != 0;
    }

    // checked operator++
    internal static std.const_iterator* Increment(std.const_iterator* iterator)
    {
        if (iterator->container == 0)
        {
            _invalid_parameter_noinfo();
        }
        iterator->position++;
        return iterator;
    }
}
