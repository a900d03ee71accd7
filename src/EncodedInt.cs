using System;

/// <summary>
/// An int kept in memory under a random mask, so that a memory scanner does not find the plain value;
/// it converts to and from int and prints as the plain number.
/// </summary>
[Serializable]
public struct EncodedInt
{
	[NonSerialized]
	static readonly int mask = new Random().Next(1, int.MaxValue);

	private int encoded;

	public EncodedInt(int value)
	{
		encoded = value ^ mask;
	}

	public int getValue()
	{
		return encoded ^ mask;
	}

	public static implicit operator EncodedInt(int value)
	{
		return new EncodedInt(value);
	}

	public static implicit operator int(EncodedInt value)
	{
		return value.getValue();
	}

	public override string ToString()
	{
		return getValue().ToString();
	}
}
