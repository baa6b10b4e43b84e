/*
 * Checks DataSys's token containers and helpers through their public calls only. Busket's slot
 * filling, stacking, removal, lookup, in-place replacement and triggering are covered, along with
 * StringToType's conversions and failure results and ArrayEditor's loops over an array's elements.
 * Each test builds its own containers and tokens. The one exception is the StringToType test,
 * which sets the process-wide current culture.
 */
using System.Globalization;
using Xunit;

/// <summary>
/// DataSys's token containers and helpers, through their public calls.
/// </summary>
public class DataSysTests
{
    /// <summary>
    /// Only the name, the stackable flag and the limit vary between tokens; the helper passes the
    /// limit as the constructor's last argument and keeps every other argument fixed.
    /// </summary>
    private static DataSys.VarToken Var(string name, bool stackable = false, int limit = 0) =>
        new DataSys.VarToken("int", 0, name, stackable, 0, limit);

    [Fact]
    public void BusketAddsIntoTheLowestFreeSlotStacksHeldNamesAndRefusesWhenFull()
    {
        // Three slots. "a" goes into slot 0 and held into slot 1. Freeing slot 0 and then adding c
        // puts c back into slot 0, which shows that a new token takes the lowest free slot rather
        // than the next one after the last used.
        var b = new DataSys.Busket(3);
        DataSys.VarToken held = Var("held", true, 2), c = Var("c");
        Assert.True(b.Add(Var("a")));
        Assert.True(b.Add(held));
        Assert.True(b.Remove(0));
        Assert.True(b.Add(c));
        Assert.Same(c, b.Get(0));

        // All three stackable "held" tokens are accepted, yet slot 2 stays empty, so they merge
        // into the held token. Its Stack ends at 2, which is held's own limit, not the incoming
        // tokens' limit of 5.
        for (int i = 0; i < 3; i++) Assert.True(b.Add(Var("held", true, 5)));
        Assert.Equal(2, held.Stack);
        Assert.Null(b.Get(2));

        // Slot 2 is the last free one, so "d" fills it and "e" is refused.
        Assert.True(b.Add(Var("d")));
        Assert.False(b.Add(Var("e")));
    }

    [Fact]
    public void BusketRemovesFindsAndUpdates()
    {
        // Built over a caller's array of three empty slots rather than a slot count.
        var b = new DataSys.Busket(new DataSys.Token[3]);
        DataSys.VarToken x = Var("x"), y = Var("y"), x2 = Var("x2"), x3 = Var("x3");
        // Removing by name from an empty container reports false rather than throwing.
        Assert.False(b.Remove("x"));
        b.Add(x);
        b.Add(y);
        b.Add(Var("z"));
        Assert.True(b.Remove(y));
        Assert.Null(b.Find("y"));
        Assert.True(b.Remove("z"));
        // Slot 0 still holds x at this point, so this empties the container. GetFirstOne then
        // gives null, and x can no longer be removed.
        Assert.True(b.Remove(0));
        Assert.Null(b.GetFirstOne());
        Assert.False(b.Remove(x));

        b.Add(x);
        // TokenUpdate puts the new token where the old one was, by token or by name. Afterwards
        // only the new token is found: the old name "x2" no longer matches anything.
        b.TokenUpdate(x, x2);
        Assert.Same(x2, b.Find("x2"));
        b.TokenUpdate("x2", x3);
        Assert.Same(x3, b.Find(x3));
        Assert.Null(b.Find("x2"));

        // Held tokens count from the start, and an empty slot is not removed.
        var held = new DataSys.Busket(new DataSys.Token[] { x, null });
        // Slot 1 holds null, so removing it by index, or removing a null token, both report false.
        Assert.False(held.Remove(1));
        Assert.False(held.Remove((DataSys.Token)null));
        Assert.True(held.Remove(x));
    }

    [Fact]
    public void TriggerReachesMatchingTokensAndAllIsAWildcard()
    {
        var b = new DataSys.Busket(2);
        int calls = 0;
        // The callback adds 1 + stack, which is 3 per call with stack 2. The expected 6 therefore
        // means exactly two triggers reach it: the All/"All" call and the Event/"door" call. A
        // wrong type (Item with "All") or a wrong tag ("other") does not reach it.
        b.Add(new DataSys.EventToken((caller, stack) => calls += 1 + stack, "ev", stack: 2, _tag: "door"));
        b.Add(Var("v"));
        b.TokenTrigger(DataSys.Token.TokenType.All, "All", null);
        b.TokenTrigger(DataSys.Token.TokenType.Event, "door", null);
        b.TokenTrigger(DataSys.Token.TokenType.Item, "All", null);
        b.TokenTrigger(DataSys.Token.TokenType.Event, "other", null);
        Assert.Equal(6, calls);
    }

    [Fact]
    public void StringToTypeGivesEachTypeNullOrAMessage()
    {
        // Set to the invariant culture so that "1.5" and "2.25" parse with a dot as the decimal
        // separator under any machine's settings.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal(5, DataSys.StringToType("5", "int"));
        Assert.Equal(1.5f, DataSys.StringToType("1.5", "float"));
        Assert.Equal(2.25, DataSys.StringToType("2.25", "double"));
        Assert.Equal("hi", DataSys.StringToType("hi", "string"));
        Assert.All(new[] { "true", "True", "TRUE", "t", "T", "1" }, s => Assert.Equal(true, DataSys.StringToType(s, "bool")));
        // An unrecognised bool spelling gives false, not the error message that a failed int parse
        // gives.
        Assert.Equal(false, DataSys.StringToType("yes", "bool"));
        // A type name with no conversion gives null, which is different from the message string
        // returned when parsing fails.
        Assert.Null(DataSys.StringToType("5", "long"));
        Assert.Equal("Can't cast \"five\" to \"int\"", DataSys.StringToType("five", "int"));
    }

    [Fact]
    public void ArrayEditorLoopsStopOrRunToTheEnd()
    {
        var editor = new DataSys.ArrayEditor<string>().SetUp(new[] { null, "b", "c" });
        int visited = 0;
        // The callback turns the leading null into "", and the loop goes on to "b". It stops there
        // after two visits, so a non-empty result ends the loop.
        Assert.Equal("b", editor.Loop(e => { visited++; return e.Value ?? ""; }));
        Assert.Equal(2, visited);
        // The result is "", which is the callback's value only at the last element, so this loop
        // ran over the whole array.
        Assert.Equal("", DataSys.ArrayEditor<string>.LoopThis(new[] { "a", "b", "" }, e => e.Value));
        // FirstEmpty hands the callback the first null slot, index 0. Assigning e.Value there
        // writes back into the array, as the next assertion reads.
        Assert.Equal("0", editor.FirstEmpty(e => { e.Value = "a"; return e.Index.ToString(); }));
        Assert.Equal("a", editor._Array[0]);
        // With no null slot left, the result is "" and not the callback's "full".
        Assert.Equal("", editor.FirstEmpty(e => "full"));
    }
}
