// ProtectedFloat: a float kept in memory as its bit pattern XOR-masked with a random per-instance key.
using System;

/// <summary>
/// Converts to and from float implicitly; the default value reads as 0.
/// </summary>
public struct ProtectedFloat
{
    private static readonly Random Keys = new Random();

    private readonly int key;
    private readonly int masked;

    public ProtectedFloat(float value)
    {
        key = Keys.Next();
        masked = BitConverter.SingleToInt32Bits(value) ^ key;
    }

    public float Value
    {
        get { return BitConverter.Int32BitsToSingle(masked ^ key); }
    }

    public static implicit operator ProtectedFloat(float value)
    {
        return new ProtectedFloat(value);
    }

    public static implicit operator float(ProtectedFloat value)
    {
        return value.Value;
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}
