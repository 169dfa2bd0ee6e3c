internal partial struct FileHeader
{
	/// <summary>
	/// Copies each argument into its matching field with no validation, and each string or byte
	/// value is stored exactly as given.
	/// </summary>
	internal FileHeader(string name, sbyte peekInputs, sbyte outputCount, BlockInfo dtype, byte kernel, byte i1, byte i2, EntryFlags prev0)
	{
		this.name = name;
		this.peek_inputs = peekInputs;
		this.output_count = outputCount;
		this.dtype = dtype;
		this.kernel = kernel;
		this.i1 = i1;
		this.i2 = i2;
		this.prev0 = prev0;
	}
}
