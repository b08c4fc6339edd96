/*
 * Wraps an int together with a one-byte checksum of its bytes, checked on every read and write of
 * Val; a mismatch quits the application, the getter then returns 0 and the setter drops the new
 * value. Comparison, arithmetic and conversion operators all read through Val, so each use runs
 * the check on every SafeInt operand.
 */
using System;
using UnityEngine;

public class SafeInt
{
    private byte MyCRC;
    private int _MyValue;

    public SafeInt() : this(0) { }

    public SafeInt(int initialValue)
    {
        _MyValue = initialValue;
        MyCRC = MakeCRC(initialValue);
    }

    public int Val
    {
        get
        {
            if (MyCRC != MakeCRC(_MyValue))
            {
                Application.Quit();
                return 0;
            }
            else
                return _MyValue;
        }

        set
        {
            if (MyCRC != MakeCRC(_MyValue))
            {
                Application.Quit();
            }
            else
            {
                _MyValue = value;
                MyCRC = MakeCRC(_MyValue);
            }
        }
    }

    byte MakeCRC(int myInt)
    {
        byte[] M = BitConverter.GetBytes(myInt);
        // The second byte is weighted twice; for 300 the bytes on a little-endian platform are 2C
        // 01 00 00, giving (44 + 2 + 0 + 0) % 255 = 46.
        return (byte)((M[0] + 2 * M[1] + M[2] + M[3]) % 255);
    }

    /// <summary>
    /// Both operands are read through Val, so each comparison runs the checksum check on every
    /// SafeInt side.
    /// </summary>
    public static bool operator ==(SafeInt a, int b) { return (a.Val == b); }

    public static bool operator !=(SafeInt a, int b) { return !(a.Val == b); }

    public static bool operator ==(SafeInt a, SafeInt b) { return (a.Val == b.Val); }

    public static bool operator !=(SafeInt a, SafeInt b) { return !(a.Val == b.Val); }

    public static bool operator <(SafeInt a, int b) { return (a.Val < b); }

    public static bool operator >(SafeInt a, int b) { return (a.Val > b); }

    /// <summary>
    /// Division yields a float, so a value of 7 divided by 2f gives 3.5 rather than integer
    /// division.
    /// </summary>
    public static float operator /(SafeInt a, float b) { return a.Val / b; }

    public static int operator +(SafeInt a, int b) { return a.Val + b; }

    public static int operator -(SafeInt a, int b) { return a.Val - b; }

    /// <summary>
    /// Each conversion from int builds a new object, so assigning an int replaces the SafeInt
    /// rather than updating it.
    /// </summary>
    public static implicit operator SafeInt(int a) { return new SafeInt(a); }

    public static implicit operator int(SafeInt a) { return a.Val; }

    public override string ToString()
    {
        return this.Val.ToString();
    }
}
