/*
 * Tests Module1 through raw pointers, reading the tokenizer's fields by offset. It covers token
 * walks under the skip and terminator switches, text replacement, case-insensitive ordering,
 * checked iterators, narrow/wide conversion and file positions.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class ModuleTests
{
    /// <summary>
    /// Collects the start and end of each token, read as ints 1 and 2, until the flag byte at
    /// offset 12 turns nonzero.
    /// </summary>
    private static string Walk(StringTokenizerW* tokenizer)
    {
        string spans = "";
        for (int* span = (int*)tokenizer; ((byte*)tokenizer)[12] == 0; Module1.NextToken(tokenizer, 0))
        {
            spans += "(" + span[1] + "," + span[2] + ")";
        }
        return spans;
    }

    [Fact]
    public void WalksTokensWithAndWithoutSkippingEmptyOnes()
    {
        StringTokenizerW tokenizer;
        Module1.InitStringTokenizer(&tokenizer, ",a,,bc,d", ",");
        // By default empty tokens are kept: the leading comma gives (0,0) and the double comma
        // gives (3,3).
        Assert.Equal("(0,0)(1,2)(3,3)(4,6)(7,8)", Walk(&tokenizer));
        Module1.InitStringTokenizer(&tokenizer, ",a,,bc,d", ",");
        // With empty tokens skipped, the tokenizer starts again from the beginning, and those two
        // spans drop out.
        Module1.SetSkipEmptyTokens(&tokenizer, true);
        Assert.Equal("(0,0)(1,2)(4,6)(7,8)", Walk(&tokenizer));
    }

    [Fact]
    public void ChangingASwitchGoesBackToTheFirstTokenAndATerminatorCanBeRequired()
    {
        StringTokenizerW tokenizer;
        Module1.InitStringTokenizer(&tokenizer, "a,b", ",");
        Module1.NextToken(&tokenizer, 0);
        // Init clears the switch bytes, so setting false keeps the current value, and the
        // tokenizer stays on "b" at start 2.
        Module1.SetRequireTerminator(&tokenizer, false);
        Assert.Equal(2, ((int*)&tokenizer)[1]);
        // Turning the switch on restarts from the first token. "b" has no comma after it, so its
        // end is -1.
        Module1.SetRequireTerminator(&tokenizer, true);
        Assert.Equal("(0,1)(2,-1)", Walk(&tokenizer));
    }

    private static std.@string* Text(string text)
    {
        return Module1.InitString((std.@string*)Marshal.AllocHGlobal(sizeof(std.@string)), text);
    }

    [Fact]
    public void ReplacesEveryOccurrenceOnceAndCounts()
    {
        std.@string* text = Text("banana");
        Assert.Equal(2, Module1.ReplaceAll(text, Text("an"), Text("AN!")));
        Assert.Equal("bAN!AN!a", new string(Module1.CStr(text)));
        text = Text("a");
        // "a" becomes "aa" with a count of 1: the search goes on after the inserted text instead
        // of matching the new "a".
        Assert.Equal(1, Module1.ReplaceAll(text, Text("a"), Text("aa")));
        Assert.Equal("aa", new string(Module1.CStr(text)));
    }

    [Fact]
    public void ReplacesEachOfASetOfCharacters()
    {
        std.@string* text = Text("a-b_c");
        // Each character of the set is replaced by the whole text "..", so two matches give
        // "a..b..c".
        Assert.Equal(2, Module1.ReplaceAllChars(text, Text("-_"), Text("..")));
        Assert.Equal("a..b..c", new string(Module1.CStr(text)));
    }

    [Fact]
    public void OrdersTextsIgnoringCase()
    {
        StringCompareNoCase comparer;
        Assert.True(Module1.LessNoCase(&comparer, Text("apple"), Text("BANANA")));
        // Texts that differ only in case are not less than each other.
        Assert.False(Module1.LessNoCase(&comparer, Text("APPLE"), Text("apple")));
    }

    [Fact]
    public void ComparesAndAdvancesCheckedIterators()
    {
        std.const_iterator first = new std.const_iterator { container = 1, position = 0 }, second = new std.const_iterator { container = 1, position = 1 };
        Assert.True(Module1.IteratorNotEqual(&first, &second));
        Module1.IteratorIncrement((std.iterator*)&first);
        Assert.True(Module1.IteratorEqual(&first, &second));
    }

    [Fact]
    public void IteratorsOfNoOrOtherContainersAreInvalidUnlessChecksAreOff()
    {
        // Container ids 1 and 2 differ, 0 means no container, and -4 turns the checks off. The
        // failures throw ArgumentException because the stubbed _invalid_parameter_noinfo throws.
        std.const_iterator* mine = stackalloc[] { new std.const_iterator { container = 1 }, new std.const_iterator { container = 2 }, new std.const_iterator(), new std.const_iterator { container = -4 } };
        std.const_iterator* other = mine + 1, none = mine + 2, checksOff = mine + 3;
        Assert.Throws<ArgumentException>(() => Module1.IteratorEqual(mine, other));
        Assert.Throws<ArgumentException>(() => Module1.IteratorEqual(none, none));
        Assert.Throws<ArgumentException>(() => Module1.IteratorIncrement((std.iterator*)none));
        Assert.True(Module1.IteratorEqual(checksOff, other));
    }

    [Fact]
    public void ConvertsNarrowToWideAndBack()
    {
        char* wide = stackalloc char[8];
        sbyte* narrow = (sbyte*)Marshal.StringToHGlobalAnsi("text");
        Assert.Equal(4u, Module1.CopyMultiByteToWide(&wide, narrow, 8));
        // Converting "TE" with a limit of 2 overwrites only the first two characters, so the
        // buffer holds "TExt".
        Assert.Equal(2u, Module1.ConvertMultiByteToWide(&wide, Module1.CStr(Text("TE")), 2));
        Assert.Equal(4u, Module1.CopyWideToMultiByte(&narrow, wide, 8));
        Assert.Equal("TExt", new string(narrow));
    }

    [Fact]
    public void SetsAFilePosition()
    {
        int* position = stackalloc[] { -1, -1, -1, -1, -1, -1 };
        Module1.InitFilePosition((std.fpos*)position, 42);
        // With 42 the call writes 42 into int 0 and zeros into ints 2 to 4, replacing the -1 fill.
        Assert.Equal(new[] { 42, 0, 0, 0 }, new[] { position[0], position[2], position[3], position[4] });
    }
}
