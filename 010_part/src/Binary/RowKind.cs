namespace Binary
{
	/// <summary>
	/// The kind of table row a reference points into: the row kinds Compiler/Metadata/Comparers.cs
	/// takes sort keys for (RowKeys.GetKey), and the kind of a row of a RecordNode (SignatureNodes).
	/// </summary>
	public enum RowKind
	{
		Blob,
		Property,
		CustomAttribute,
		MethodImpl,
		Constant,
		Assembly,
		GenericParam,
	}
}
