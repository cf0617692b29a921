// Stand-in for the C runtime calls that Module1 makes. _invalid_parameter_noinfo throws where the
// real one ends the program; wide characters are 2 bytes, as on the platform Module1 was built for.
using System;
using System.Text;

internal unsafe partial class Module1
{
    internal static void _invalid_parameter_noinfo()
    {
        throw new ArgumentException("invalid parameter");
    }

    internal static int _mbsicmp(byte* one, byte* two)
    {
        return string.CompareOrdinal(new string((sbyte*)one).ToLowerInvariant(), new string((sbyte*)two).ToLowerInvariant());
    }

    internal static uint mbstowcs(char* dest, sbyte* source, uint max)
    {
        string text = new string(source) + "\0";
        uint i = 0;
        while (i < max && (dest[i] = text[(int)i]) != 0)
        {
            i++;
        }
        return i;
    }

    internal static uint wcstombs(sbyte* dest, char* source, uint max)
    {
        byte[] bytes = Encoding.Default.GetBytes(new string(source) + "\0");
        uint i = 0;
        while (i < max && (dest[i] = (sbyte)bytes[i]) != 0)
        {
            i++;
        }
        return i;
    }

    internal static uint __insecure_wcstombs(sbyte* dest, char* source, uint max)
    {
        return wcstombs(dest, source, max);
    }
}
