// Stand-in for the C++ standard library pieces that Module1 calls: std::string (p), std::wstring
// (ef), the checked iterators (fa, fj, _Iterator_base_secure), std::fpos (x), string::npos (aci)
// and fpos's default state (acg). Texts live in unmanaged memory; the types keep their 32-bit sizes.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal unsafe struct ef { internal char* text; internal int size; }

    [StructLayout(LayoutKind.Sequential, Size = 28)]
    internal unsafe struct p { internal sbyte* text; internal int size; }

    // The container (0: none; -4: checks off), then the position.
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct fa { internal int container; internal int position; }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct fj { }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct _Iterator_base_secure { }

    [StructLayout(LayoutKind.Sequential, Size = 24)]
    internal struct x { }
}

internal unsafe partial class Module1
{
    internal const uint npos = uint.MaxValue;
    internal static readonly uint* aci = (uint*)Marshal.AllocHGlobal(4);
    internal const int acg = 0;
    private static readonly Encoding latin1 = Encoding.GetEncoding(28591);

    static Module1()
    {
        *aci = npos;
    }

    internal static std.ef* InitWideString(std.ef* s, string text)
    {
        s->text = (char*)Marshal.StringToHGlobalUni(text);
        s->size = text.Length;
        return s;
    }

    internal static std.p* InitString(std.p* s, string text)
    {
        return Assign(s, Encoding.Default.GetBytes(text));
    }

    private static std.p* Assign(std.p* s, byte[] text)
    {
        s->text = (sbyte*)Marshal.AllocHGlobal(text.Length + 1);
        Marshal.Copy(text, 0, (IntPtr)s->text, text.Length);
        s->text[s->size = text.Length] = 0;
        return s;
    }

    // Each byte of a narrow text as one character.
    private static string Chars(std.p* s)
    {
        return new string(s->text, 0, s->size, latin1);
    }

    private static string Chars(std.ef* s)
    {
        return new string(s->text, 0, s->size);
    }

    // find_first_not_of
    internal static uint box(std.ef* s, std.ef* set, uint pos)
    {
        string chars = Chars(set);
        for (uint i = pos; i < s->size; i++)
        {
            if (chars.IndexOf(s->text[i]) < 0)
            {
                return i;
            }
        }
        return npos;
    }

    // find_first_of
    internal static uint bow(std.ef* s, std.ef* set, uint pos)
    {
        return pos < s->size ? (uint)Chars(s).IndexOfAny(Chars(set).ToCharArray(), (int)pos) : npos;
    }

    internal static uint bnf(std.p* s, std.p* set, uint pos)
    {
        return pos < s->size ? (uint)Chars(s).IndexOfAny(Chars(set).ToCharArray(), (int)pos) : npos;
    }

    // find
    internal static uint bpb(std.p* s, std.p* what, uint pos)
    {
        return pos <= s->size ? (uint)Chars(s).IndexOf(Chars(what), (int)pos, StringComparison.Ordinal) : npos;
    }

    // replace
    internal static std.p* boz(std.p* s, uint pos, uint count, std.p* with)
    {
        string text = Chars(s).Remove((int)pos, (int)count).Insert((int)pos, Chars(with));
        Marshal.FreeHGlobal((IntPtr)s->text);
        return Assign(s, latin1.GetBytes(text));
    }

    // size
    internal static uint bns(std.p* s)
    {
        return (uint)s->size;
    }

    // c_str
    internal static sbyte* bmm(std.p* s)
    {
        return s->text;
    }

    // _Has_container
    internal static bool bdk(std._Iterator_base_secure* iterator)
    {
        return *(int*)iterator != 0;
    }

    // checked operator++
    internal static std.fa* blz(std.fa* iterator)
    {
        if (iterator->container == 0)
        {
            _invalid_parameter_noinfo();
        }
        iterator->position++;
        return iterator;
    }
}
