// ProtectedInt: an int kept in memory XOR-masked with a random per-instance key.
using System;

/// <summary>
/// Converts to and from int implicitly; the default value reads as 0.
/// </summary>
public struct ProtectedInt
{
    private static readonly Random Keys = new Random();

    private readonly int key;
    private readonly int masked;

    public ProtectedInt(int value)
    {
        key = Keys.Next();
        masked = value ^ key;
    }

    public int Value
    {
        get { return masked ^ key; }
    }

    public static implicit operator ProtectedInt(int value)
    {
        return new ProtectedInt(value);
    }

    public static implicit operator int(ProtectedInt value)
    {
        return value.Value;
    }

    public static explicit operator string(ProtectedInt value)
    {
        return value.ToString();
    }

    public static ProtectedInt operator ++(ProtectedInt value)
    {
        return new ProtectedInt(value.Value + 1);
    }

    public static ProtectedInt operator --(ProtectedInt value)
    {
        return new ProtectedInt(value.Value - 1);
    }

    public override string ToString()
    {
        return Value.ToString();
    }
}
