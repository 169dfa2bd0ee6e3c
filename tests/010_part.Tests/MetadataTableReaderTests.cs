using System;
using System.IO;
using System.Reflection;
using Binary;
using Xunit;

/// <summary>
/// The metadata table reader (Binary/): row counts read from the "#~" stream size the tables.
/// Its stream and table classes are built by the reader's own assembly, so they are made here
/// through their non-public constructors.
/// </summary>
public class MetadataTableReaderTests
{
    static object Make(Type type, params object[] args)
    {
        return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args, null);
    }

    /// <summary>A tables stream holding tables 2 and 32, whose row counts follow the 24-byte header.</summary>
    static TablesStream Stream(params int[] counts)
    {
        var entry = (StreamEntry) Make(typeof(StreamEntry));
        var tables = (TablesStream) Make(typeof(TablesStream), entry);
        tables.Tables = (TableCollection) Make(typeof(TableCollection), tables);
        tables.ValidMask = (1L << 2) | (1L << 32);
        var data = new MemoryStream();
        var writer = new BinaryWriter(data);
        writer.Write(new byte[24]);
        foreach (int count in counts)
            writer.Write(count);
        writer.Write(new byte[16]);
        tables.Data = data.ToArray();
        return tables;
    }

    static TableVisitor Reader(TablesStream tables)
    {
        var streams = new StreamTable();
        streams.Add(tables.Owner);
        Type reader = typeof(TablesStream).Assembly.GetType("Binary.BinaryNodeVisitor");
        return (TableVisitor) Make(reader, new ContainerSource(new MetadataContainer(streams)));
    }

    [Fact]
    public void RowCountsSizeThePresentTablesInIndexOrder()
    {
        TablesStream tables = Stream(3, 1);
        tables.Tables.Accept(Reader(tables));

        Assert.Equal(2, tables.Tables.Count);
        var typeDefs = Assert.IsType<Node2>(tables[2]);
        Assert.Equal(3, typeDefs.Items.Count);
        Assert.IsType<GenericConstraintRow>(typeDefs.Items[0]);
        var assembly = Assert.IsType<AssemblyTable>(tables[32]);
        Assert.IsType<AssemblyDefRow>(Assert.Single(assembly.Rows));
        Assert.Null(tables[1]);
    }

    [Fact]
    public void CountsBeyondTheStreamAndShortStreamsAreRejected()
    {
        TablesStream tables = Stream(3, 1000);
        Assert.Throws<BadImageFormatException>(() => tables.Tables.Accept(Reader(tables)));

        tables = Stream(3, -1);
        Assert.Throws<BadImageFormatException>(() => tables.Tables.Accept(Reader(tables)));

        tables = Stream();
        tables.Data = new byte[26];
        Assert.Throws<EndOfStreamException>(() => tables.Tables.Accept(Reader(tables)));
    }
}
