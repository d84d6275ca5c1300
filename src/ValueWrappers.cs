/*
 * Wrappers for a long, a float and a double each hold one primitive behind the AccessorBase
 * conversion methods and supply static operators that build a new wrapper from two
 * ConvertibleValue operands. Operators read their operands only through To* calls, so either side
 * may be any ConvertibleValue and is converted to the operator's own width first. An isUnsigned
 * flag picks the unsigned reading of the operands. Comparisons give an Int32Value holding 8, 2 or
 * 32. DoubleValue.ConvertTo gives range-checked conversions to other integral types.
 */
using System;

public partial class ValueWrappers
{
    private sealed partial class Int64Value : AccessorBase
    {
        public static ConvertibleValue Subtract(ConvertibleValue left, ConvertibleValue right, bool checkOverflow, bool isUnsigned)
        {
            long result;
            // With isUnsigned the bits are subtracted as ulong, so a checked borrow throws
            // OverflowException (1 - 2). Unchecked, that case wraps to ulong.MaxValue, and the
            // cast back gives -1.
            if (isUnsigned)
            {
                ulong x = left.ToUInt64();
                ulong y = right.ToUInt64();
                result = (long)(checkOverflow ? checked(x - y) : x - y);
            }
            else
            {
                long x = left.ToInt64();
                long y = right.ToInt64();
                // Signed path: checked throws on long overflow, for example long.MinValue - 1.
                // Otherwise the result wraps.
                result = checkOverflow ? checked(x - y) : x - y;
            }
            return new Int64Value(result);
        }

        public override Type GetValueType()
        {
            return typeof(long);
        }

        public override ConvertibleValue Copy()
        {
            return new Int64Value(longValue);
        }

        public override unsafe void* ToPointer()
        {
            return ToIntPtr().ToPointer();
        }

        /// <summary>
        /// Reads the operand as long, whatever wrapper it is, and always returns an Int64Value.
        /// </summary>
        public static ConvertibleValue Negate(ConvertibleValue value)
        {
            return new Int64Value(-value.ToInt64());
        }

        public override short ToInt16()
        {
            // Keeps only the low 16 bits, so 74565 (0x12345) becomes 9029 (0x2345). The byte,
            // sbyte, ushort, uint and int casts below truncate in the same way.
            return (short)longValue;
        }

        public override ushort ToUInt16()
        {
            return (ushort)longValue;
        }

        public static ConvertibleValue And(ConvertibleValue left, ConvertibleValue right)
        {
            return new Int64Value(left.ToInt64() & right.ToInt64());
        }

        public override ulong ToUInt64()
        {
            return (ulong)longValue;
        }

        public static ConvertibleValue Not(ConvertibleValue value)
        {
            return new Int64Value(~value.ToInt64());
        }

        public static ConvertibleValue Xor(ConvertibleValue left, ConvertibleValue right)
        {
            return new Int64Value(left.ToInt64() ^ right.ToInt64());
        }

        public override float ToSingle()
        {
            // Implicit long-to-float conversion rounds values above 2^24 in magnitude to the
            // nearest float.
            return longValue;
        }

        public override bool ToBoolean()
        {
            return longValue != 0;
        }

        public static ConvertibleValue ShiftRight(ConvertibleValue value, ConvertibleValue amount, bool isUnsigned)
        {
            // The count is masked to its low six bits, so a shift of 64 acts as 0 and 65 acts as
            // 1.
            int shift = amount.ToInt32();
            if (isUnsigned)
            {
                // Logical shift fills with zeros, so -8 read as 0xFFFFFFFFFFFFFFF8 shifted by 1
                // becomes a large positive value. The signed branch below keeps the sign, giving
                // -4.
                return new Int64Value((long)(value.ToUInt64() >> (shift & 63)));
            }
            return new Int64Value(value.ToInt64() >> (shift & 63));
        }

        public override sbyte ToSByte()
        {
            return (sbyte)longValue;
        }

        public static ConvertibleValue Compare(ConvertibleValue left, ConvertibleValue right, bool isUnsigned)
        {
            int flag;
            if (isUnsigned)
            {
                ulong x = left.ToUInt64();
                ulong y = right.ToUInt64();
                // 8 means equal, 2 means left is smaller and 32 means left is larger. Under the
                // unsigned reading, -1 against 1 gives 32, while the signed branch gives 2.
                flag = x == y ? 8 : (x < y ? 2 : 32);
            }
            else
            {
                long x = left.ToInt64();
                long y = right.ToInt64();
                flag = x == y ? 8 : (x < y ? 2 : 32);
            }
            return new Int32Value(flag);
        }

        public override ConvertibleValue Normalize()
        {
            // Reinterprets the same 64 bits as unsigned, so -1 becomes 18446744073709551615. The
            // float operators call Normalize on their operands when isUnsigned is set.
            return new UInt64Box((ulong)longValue);
        }

        public override byte ToByte()
        {
            return (byte)longValue;
        }

        public override uint ToUInt32()
        {
            return (uint)longValue;
        }

        public override UIntPtr ToUIntPtr()
        {
            // With 4-byte pointers only the low 32 bits are kept, zero-extended. UIntPtr's ulong
            // constructor throws OverflowException on such platforms if the value does not fit in
            // 32 bits. For example, -1 gives 0xFFFFFFFF there, and all 64 bits set elsewhere.
            long value = UIntPtr.Size == 4 ? (uint)longValue : longValue;
            return new UIntPtr((ulong)value);
        }

        public static ConvertibleValue Or(ConvertibleValue left, ConvertibleValue right)
        {
            return new Int64Value(left.ToInt64() | right.ToInt64());
        }

        public override object GetValueObject()
        {
            return longValue;
        }

        public override void SetValueObject(object value)
        {
            // Uses Convert rules: null gives 0, and a double is rounded to the nearest even
            // integer, so 2.5 gives 2. Values that cannot convert throw.
            longValue = Convert.ToInt64(value);
        }

        public override TypeCode GetValueTypeCode()
        {
            return TypeCode.Int64;
        }

        public static ConvertibleValue Add(ConvertibleValue left, ConvertibleValue right, bool checkOverflow, bool isUnsigned)
        {
            long result;
            if (isUnsigned)
            {
                ulong x = left.ToUInt64();
                ulong y = right.ToUInt64();
                // Same scheme as Subtract: a checked unsigned carry throws, while unchecked it
                // wraps before the bits are cast back to long.
                result = (long)(checkOverflow ? checked(x + y) : x + y);
            }
            else
            {
                long x = left.ToInt64();
                long y = right.ToInt64();
                result = checkOverflow ? checked(x + y) : x + y;
            }
            return new Int64Value(result);
        }

        public override long ToInt64()
        {
            return longValue;
        }

        public override int ToInt32()
        {
            return (int)longValue;
        }
    }

    private sealed partial class SingleValue : AccessorBase
    {
        /// <summary>
        /// Holds the wrapped float. Every float operator returns a new SingleValue rather than
        /// changing this field.
        /// </summary>
        private float floatValue;

        public static ConvertibleValue Divide(ConvertibleValue left, ConvertibleValue right, bool isUnsigned)
        {
            // When isUnsigned is set, each operand is normalized before it is read as float. A
            // division by zero gives an infinity or NaN instead of throwing.
            ConvertibleValue first = isUnsigned ? left.Normalize() : left;
            float x = first.ToSingle();
            ConvertibleValue second = isUnsigned ? right.Normalize() : right;
            float y = second.ToSingle();
            return new SingleValue(x / y);
        }

        public override IntPtr ToIntPtr()
        {
            // Truncates toward zero (3.7 gives 3), at int width when pointers are 4 bytes and at
            // long width otherwise.
            long value = IntPtr.Size == 4 ? (int)floatValue : (long)floatValue;
            return new IntPtr(value);
        }

        public override double ToDouble()
        {
            return floatValue;
        }

        public override UIntPtr ToUIntPtr()
        {
            // Picks 32- or 64-bit unsigned truncation by pointer size before building the UIntPtr.
            ulong value = IntPtr.Size == 4 ? (uint)floatValue : (ulong)floatValue;
            return new UIntPtr(value);
        }

        public override long ToInt64()
        {
            return (long)floatValue;
        }

        public override byte ToByte()
        {
            return (byte)floatValue;
        }

        public override short ToInt16()
        {
            return (short)floatValue;
        }

        public override sbyte ToSByte()
        {
            return (sbyte)floatValue;
        }

        public static ConvertibleValue Negate(ConvertibleValue value)
        {
            return new SingleValue(-value.ToSingle());
        }

        public override ushort ToUInt16()
        {
            return (ushort)floatValue;
        }

        public override uint ToUInt32()
        {
            return (uint)floatValue;
        }

        public override bool ToBoolean()
        {
            // True for any nonzero value, including negative values.
            return Convert.ToBoolean(floatValue);
        }

        public static ConvertibleValue Subtract(ConvertibleValue left, ConvertibleValue right, bool checkOverflow, bool isUnsigned)
        {
            // Float arithmetic does not throw, whatever checkOverflow is. A result out of range
            // becomes an infinity.
            ConvertibleValue first = isUnsigned ? left.Normalize() : left;
            float x = first.ToSingle();
            ConvertibleValue second = isUnsigned ? right.Normalize() : right;
            float y = second.ToSingle();
            return new SingleValue(x - y);
        }

        public override TypeCode GetValueTypeCode()
        {
            return TypeCode.Single;
        }

        public static ConvertibleValue Multiply(ConvertibleValue left, ConvertibleValue right, bool checkOverflow, bool isUnsigned)
        {
            // Operands are normalized the same way as in Divide. Large products round to float
            // precision or become infinity.
            ConvertibleValue first = isUnsigned ? left.Normalize() : left;
            float x = first.ToSingle();
            ConvertibleValue second = isUnsigned ? right.Normalize() : right;
            float y = second.ToSingle();
            return new SingleValue(x * y);
        }

        public override float ToSingle()
        {
            return floatValue;
        }

        public override ulong ToUInt64()
        {
            return (ulong)floatValue;
        }

        public override void SetValueObject(object value)
        {
            floatValue = Convert.ToSingle(value);
        }

        public static ConvertibleValue Add(ConvertibleValue left, ConvertibleValue right, bool checkOverflow, bool isUnsigned)
        {
            ConvertibleValue first = isUnsigned ? left.Normalize() : left;
            float x = first.ToSingle();
            ConvertibleValue second = isUnsigned ? right.Normalize() : right;
            float y = second.ToSingle();
            return new SingleValue(x + y);
        }

        public override int ToInt32()
        {
            return (int)floatValue;
        }

        public override ConvertibleValue Copy()
        {
            return new SingleValue(floatValue);
        }

        public override char ToChar()
        {
            // Truncates through ushort, so 65.9 gives 'A'.
            return (char)(ushort)floatValue;
        }

        public static ConvertibleValue Compare(ConvertibleValue left, ConvertibleValue right, bool isUnsigned)
        {
            // Both operands are normalized first when isUnsigned is set. The result uses the same
            // 8/2/32 codes as the long comparison.
            ConvertibleValue first = isUnsigned ? left.Normalize() : left;
            float x = first.ToSingle();
            ConvertibleValue second = isUnsigned ? right.Normalize() : right;
            float y = second.ToSingle();
            int flag;
            if (x == y)
            {
                flag = 8;
            }
            else
            {
                // When either side is NaN, both the equality and the greater-than tests fail, so
                // the result is 2.
                flag = x > y ? 32 : 2;
            }
            return new Int32Value(flag);
        }

        public override object GetValueObject()
        {
            return floatValue;
        }

        public override Type GetValueType()
        {
            return typeof(float);
        }
    }

    private sealed partial class DoubleValue : AccessorBase
    {
        /// <summary>
        /// Holds the wrapped double, read by the unchecked casts and by ConvertTo.
        /// </summary>
        private double doubleValue;

        public override byte ToByte()
        {
            return (byte)doubleValue;
        }

        public override short ToInt16()
        {
            return (short)doubleValue;
        }

        public override char ToChar()
        {
            // Truncates through ushort, as SingleValue.ToChar does.
            return (char)(ushort)doubleValue;
        }

        public static ConvertibleValue Negate(ConvertibleValue value)
        {
            return new DoubleValue(-value.ToDouble());
        }

        public override long ToInt64()
        {
            return (long)doubleValue;
        }

        /// <summary>
        /// Unlike the plain To* casts, every integral target here uses a checked conversion. The
        /// value is truncated toward zero (3.9 gives 3), and NaN or out-of-range values throw
        /// OverflowException, so 256.0 to byte throws.
        /// </summary>
        public override object ConvertTo(Type type, bool isUnsigned)
        {
            // Pointer types are tested before the switch because Type.GetTypeCode returns
            // TypeCode.Object for them. With 4-byte pointers, the IntPtr and UIntPtr constructors
            // also throw if the value exceeds 32 bits.
            if (type == typeof(IntPtr))
            {
                return new IntPtr(checked((long)doubleValue));
            }
            if (type == typeof(UIntPtr))
            {
                return new UIntPtr(checked((ulong)doubleValue));
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.SByte:
                    // With isUnsigned the value first passes a checked uint conversion, so any
                    // negative input throws. Then 5.9 gives 5, while 200.0 passes as uint but
                    // throws at the sbyte step.
                    return isUnsigned ? checked((sbyte)(uint)doubleValue) : checked((sbyte)doubleValue);
                case TypeCode.Byte:
                    return checked((byte)doubleValue);
                case TypeCode.Int16:
                    // Same two-step check for Int16: negatives throw, and 40000.0 fits uint but
                    // throws at short.
                    return isUnsigned ? checked((short)(uint)doubleValue) : checked((short)doubleValue);
                case TypeCode.UInt16:
                    return checked((ushort)doubleValue);
                case TypeCode.Int32:
                    return checked((int)doubleValue);
                case TypeCode.UInt32:
                    return checked((uint)doubleValue);
                case TypeCode.Int64:
                    return checked((long)doubleValue);
                case TypeCode.UInt64:
                    return checked((ulong)doubleValue);
                case TypeCode.Double:
                    // The double is returned boxed and unchanged.
                    return doubleValue;
            }
            // Reached for any target the switch lacks, such as Single, Boolean, Char or String.
            throw new ArgumentException();
        }

        public override sbyte ToSByte()
        {
            return (sbyte)doubleValue;
        }
    }
}
