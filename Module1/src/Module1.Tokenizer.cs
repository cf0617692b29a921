using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 76)]
internal struct StringTokenizerW
{
}

[StructLayout(LayoutKind.Sequential, Size = 1)]
internal struct StringCompareNoCase
{
}

internal partial class Module1
{
    internal static unsafe StringTokenizerW* InitStringTokenizer(StringTokenizerW* tokenizer, string text, string delimiters)
    {
        byte* fields = (byte*)tokenizer;
        *(int*)fields = text.Length;
        InitWideString((std.wstring*)(fields + 16), text);
        InitWideString((std.wstring*)(fields + 44), delimiters);
        fields[72] = fields[73] = fields[74] = 0;
        Reset(tokenizer);
        return tokenizer;
    }

    // Puts the tokenizer on its first token, found with the current switches, and clears the flag
    // byte that NextToken sets when it starts from the end of -1.
    internal static unsafe void Reset(StringTokenizerW* tokenizer)
    {
        *(int*)((byte*)tokenizer + 8) = -1;
        NextToken(tokenizer, 0);
        *((byte*)tokenizer + 12) = 0;
    }
}
