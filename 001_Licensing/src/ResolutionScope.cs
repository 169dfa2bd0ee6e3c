using System.IO;

/// <summary>
/// The part of a resource directory blob that belongs to one exception-handling section of a
/// method: the type token recorded for each typed catch clause, in clause order. It needs a fixup
/// when a recorded token no longer is the one the clause catches; it is written back with the
/// clauses' present tokens.
/// </summary>
internal sealed class ResolutionScope
{
    private readonly MetadataRecord[] clauses;
    private readonly uint[] recorded;

    internal ResolutionScope(DataReader source, DataReader target, MetadataRecord[] clauses, BinaryReader reader)
    {
        this.clauses = clauses;
        recorded = new uint[clauses.Length];
        for (int i = 0; i < clauses.Length; i++)
        {
            if (clauses[i].Flags == MetadataRecord.TypedCatch)
            {
                recorded[i] = reader.ReadUInt32();
            }
        }
    }

    internal bool NeedsFixup()
    {
        for (int i = 0; i < clauses.Length; i++)
        {
            if (clauses[i].Flags == MetadataRecord.TypedCatch && recorded[i] != clauses[i].ClassToken)
            {
                return true;
            }
        }
        return false;
    }

    internal void WriteToFile(BinaryWriter writer)
    {
        foreach (MetadataRecord clause in clauses)
        {
            if (clause.Flags == MetadataRecord.TypedCatch)
            {
                writer.Write(clause.ClassToken);
            }
        }
    }
}
