/*
 * Tests the two DataTable serializers, which run the BinarySerializerFw tool. Their output is
 * trimmed, read back with ModelTests.Deserialized and compared row by row.
 */
using System.Data;
using Helpers;

namespace DorneVik.Tests;

// One class, so the calls run one at a time: each kills every running BinarySerializerFw first.
public class SerializerTests
{
    /// <summary>
    /// An int column checks that values come back typed, not as text.
    /// </summary>
    private static DataTable Table()
    {
        var table = new DataTable("Files");
        table.Columns.Add("Name");
        table.Columns.Add("Size", typeof(int));
        table.Rows.Add("a.txt", 1);
        table.Rows.Add("b.txt", 2);
        return table;
    }

    private static void AssertSameRows(string printed)
    {
        var table = (DataTable)ModelTests.Deserialized(printed.Trim());
        // Flattens the rows in order, so Size must come back as the int 1, not "1".
        Assert.Equal(new object[] { "a.txt", 1, "b.txt", 2 }, table.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));
    }

    [Fact]
    public void SerializesATableThroughTheTool()
    {
        AssertSameRows(ClassDataTableFwSerializer.Serialize(Table()));
        AssertSameRows(DataTableFwSerializer.Serialize(Table()));
    }

    [Fact]
    public void AnUnknownEncodingFailsWithTheToolsMessage()
    {
        // Encoding is static, so the finally sets it back to "" before other tests run. The error
        // must carry the tool's "failed with errors" text and the encoding name.
        ClassDataTableFwSerializer.Encoding = "no-such-encoding";
        try
        {
            var error = Assert.Throws<Exception>(() => ClassDataTableFwSerializer.Serialize(Table()));
            Assert.Contains("failed with errors", error.Message);
            Assert.Contains("no-such-encoding", error.Message);
        }
        finally
        {
            ClassDataTableFwSerializer.Encoding = "";
        }
    }
}
