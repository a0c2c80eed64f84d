/*
 * Implements subtraction, multiplication, division and remainder over Operand values. Each method
 * first asks GetBinaryResultType for a TypeCode and then picks its arithmetic from that code.
 * Int32 and Int64 results are computed either as signed values or, when isUnsigned is set, as uint
 * or ulong values whose bits are stored back in a signed Int32Value or Int64Value. Single and
 * Double results come back as FloatValue or DoubleValue. Only Subtract handles the UInt32 and
 * UInt64 codes, turning the difference into a boxed pointer, and each method throws
 * InvalidOperationException for codes it has no case for.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

public partial class BinaryArithmetic
{
    /// <summary>
    /// Marked unsafe because the pointer cases call IntPtr.ToPointer, which yields a void*.
    /// checkOverflow affects only the integer and pointer-offset cases; float and double
    /// subtraction ignore it.
    /// </summary>
    private unsafe Operand Subtract(Operand left, Operand right, bool checkOverflow, bool isUnsigned)
    {
        TypeCode resultType = GetBinaryResultType(left, right);
        switch (resultType)
        {
            case TypeCode.Int32:
            {
                int result;
                if (isUnsigned)
                {
                    uint first = left.ToUInt32();
                    uint second = right.ToUInt32();
                    // Unchecked, 1u - 2u wraps to 4294967295, and the cast on the next line stores
                    // -1 in the default unchecked context; with checkOverflow set, the same inputs
                    // throw OverflowException instead.
                    uint difference = checkOverflow ? checked(first - second) : first - second;
                    result = (int)difference;
                }
                else
                {
                    int first = left.ToInt32();
                    int second = right.ToInt32();
                    // In the signed path, int.MinValue - 1 throws when checkOverflow is set and
                    // wraps to int.MaxValue otherwise.
                    result = checkOverflow ? checked(first - second) : first - second;
                }
                return new Int32Value(result);
            }
            case TypeCode.Int64:
            {
                long result;
                if (isUnsigned)
                {
                    ulong first = left.ToUInt64();
                    ulong second = right.ToUInt64();
                    // Same rule at 64 bits: 0UL - 1UL wraps to ulong.MaxValue, which the cast
                    // stores as -1L, unless checkOverflow makes it throw.
                    ulong difference = checkOverflow ? checked(first - second) : first - second;
                    result = (long)difference;
                }
                else
                {
                    long first = left.ToInt64();
                    long second = right.ToInt64();
                    result = checkOverflow ? checked(first - second) : first - second;
                }
                return new Int64Value(result);
            }
            case TypeCode.Single:
            {
                // When isUnsigned is set, each operand goes through Resolve before conversion;
                // left is resolved and converted before right is touched.
                Operand first = isUnsigned ? left.Resolve() : left;
                float firstValue = first.ToSingle();
                Operand second = isUnsigned ? right.Resolve() : right;
                float secondValue = second.ToSingle();
                return new FloatValue(firstValue - secondValue);
            }
            case TypeCode.Double:
            {
                Operand first = isUnsigned ? left.Resolve() : left;
                double firstValue = first.ToDouble();
                Operand second = isUnsigned ? right.Resolve() : right;
                double secondValue = second.ToDouble();
                return new DoubleValue(firstValue - secondValue);
            }
            // UInt32 and UInt64 result codes are handled as pointer arithmetic: the offset is
            // computed exactly as in the Int32 and Int64 cases and then rebuilt as a pointer.
            case TypeCode.UInt32:
            {
                int offset;
                if (isUnsigned)
                {
                    uint first = left.ToUInt32();
                    uint second = right.ToUInt32();
                    uint difference = checkOverflow ? checked(first - second) : first - second;
                    offset = (int)difference;
                }
                else
                {
                    int first = left.ToInt32();
                    int second = right.ToInt32();
                    offset = checkOverflow ? checked(first - second) : first - second;
                }
                // The pointer type comes from the operand whose type code matches the result code:
                // left if it matches, otherwise right.
                TypedValue pointer = left.GetTypeCode() != resultType ? (TypedValue)right : (TypedValue)left;
                // The difference itself becomes the address, with no scaling by element size.
                IntPtr address = new IntPtr(offset);
                // Pointer.Box wraps the raw address as a System.Reflection.Pointer object and
                // requires the type passed to be a pointer type.
                object boxed = Pointer.Box(address.ToPointer(), pointer.GetNativeType());
                return new TypedValue(boxed, pointer.GetNativeType());
            }
            case TypeCode.UInt64:
            {
                long offset;
                if (isUnsigned)
                {
                    ulong first = left.ToUInt64();
                    ulong second = right.ToUInt64();
                    ulong difference = checkOverflow ? checked(first - second) : first - second;
                    offset = (long)difference;
                }
                else
                {
                    long first = left.ToInt64();
                    long second = right.ToInt64();
                    offset = checkOverflow ? checked(first - second) : first - second;
                }
                TypedValue pointer = left.GetTypeCode() != resultType ? (TypedValue)right : (TypedValue)left;
                // In a 32-bit process the IntPtr(long) constructor throws OverflowException when
                // the offset does not fit in 32 bits.
                IntPtr address = new IntPtr(offset);
                object boxed = Pointer.Box(address.ToPointer(), pointer.GetNativeType());
                return new TypedValue(boxed, pointer.GetNativeType());
            }
            default:
                // Any result code without a case above ends here.
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Uses the same dispatch as Subtract but has no pointer cases, so UInt32 and UInt64 result
    /// codes reach the default and throw.
    /// </summary>
    private Operand Multiply(Operand left, Operand right, bool checkOverflow, bool isUnsigned)
    {
        TypeCode resultType = GetBinaryResultType(left, right);
        switch (resultType)
        {
            case TypeCode.Int32:
            {
                int result;
                if (isUnsigned)
                {
                    uint first = left.ToUInt32();
                    uint second = right.ToUInt32();
                    // Example: 65536u * 65536u wraps to 0 when unchecked and throws
                    // OverflowException when checkOverflow is set.
                    uint product = checkOverflow ? checked(first * second) : first * second;
                    result = (int)product;
                }
                else
                {
                    int first = left.ToInt32();
                    int second = right.ToInt32();
                    result = checkOverflow ? checked(first * second) : first * second;
                }
                return new Int32Value(result);
            }
            case TypeCode.Int64:
            {
                long result;
                if (isUnsigned)
                {
                    ulong first = left.ToUInt64();
                    ulong second = right.ToUInt64();
                    ulong product = checkOverflow ? checked(first * second) : first * second;
                    result = (long)product;
                }
                else
                {
                    long first = left.ToInt64();
                    long second = right.ToInt64();
                    result = checkOverflow ? checked(first * second) : first * second;
                }
                return new Int64Value(result);
            }
            case TypeCode.Single:
            {
                Operand first = isUnsigned ? left.Resolve() : left;
                float firstValue = first.ToSingle();
                Operand second = isUnsigned ? right.Resolve() : right;
                float secondValue = second.ToSingle();
                return new FloatValue(firstValue * secondValue);
            }
            case TypeCode.Double:
            {
                Operand first = isUnsigned ? left.Resolve() : left;
                double firstValue = first.ToDouble();
                Operand second = isUnsigned ? right.Resolve() : right;
                double secondValue = second.ToDouble();
                return new DoubleValue(firstValue * secondValue);
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Takes no overflow flag. Integer division by zero throws DivideByZeroException, while Single
    /// and Double division by zero yields infinity or NaN.
    /// </summary>
    private Operand Divide(Operand left, Operand right, bool isUnsigned)
    {
        TypeCode resultType = GetBinaryResultType(left, right);
        switch (resultType)
        {
            case TypeCode.Int32:
            {
                int result;
                if (isUnsigned)
                {
                    uint first = left.ToUInt32();
                    uint second = right.ToUInt32();
                    // Unsigned division differs from signed division when the high bit is set:
                    // 4294967295u / 2u is 2147483647, while -1 / 2 is 0.
                    result = (int)(first / second);
                }
                else
                {
                    int first = left.ToInt32();
                    int second = right.ToInt32();
                    // Signed division truncates toward zero, so -7 / 2 is -3. On .NET,
                    // int.MinValue / -1 throws OverflowException because the quotient does not
                    // fit.
                    result = first / second;
                }
                return new Int32Value(result);
            }
            case TypeCode.Int64:
            {
                long result;
                if (isUnsigned)
                {
                    ulong first = left.ToUInt64();
                    ulong second = right.ToUInt64();
                    result = (long)(first / second);
                }
                else
                {
                    long first = left.ToInt64();
                    long second = right.ToInt64();
                    // The 64-bit rules match the 32-bit ones: truncation toward zero,
                    // DivideByZeroException for a zero divisor, and OverflowException for
                    // long.MinValue / -1.
                    result = first / second;
                }
                return new Int64Value(result);
            }
            case TypeCode.Single:
            {
                Operand first = isUnsigned ? left.Resolve() : left;
                float firstValue = first.ToSingle();
                Operand second = isUnsigned ? right.Resolve() : right;
                float secondValue = second.ToSingle();
                return new FloatValue(firstValue / secondValue);
            }
            case TypeCode.Double:
            {
                Operand first = isUnsigned ? left.Resolve() : left;
                double firstValue = first.ToDouble();
                Operand second = isUnsigned ? right.Resolve() : right;
                double secondValue = second.ToDouble();
                return new DoubleValue(firstValue / secondValue);
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Dispatches the same four result codes with an if chain instead of a switch, and takes no
    /// overflow flag.
    /// </summary>
    private Operand Remainder(Operand left, Operand right, bool isUnsigned)
    {
        TypeCode type = GetBinaryResultType(left, right);
        if (type == TypeCode.Int32)
        {
            if (isUnsigned)
            {
                uint first = left.ToUInt32();
                uint second = right.ToUInt32();
                // Unsigned remainder for a high-bit value: 4294967295u % 10u is 5, while the
                // signed path gives -1 % 10 = -1.
                return new Int32Value((int)(first % second));
            }
            int firstValue = left.ToInt32();
            int secondValue = right.ToInt32();
            // The sign follows the dividend: -7 % 3 is -1 and 7 % -3 is 1. A zero divisor throws
            // DivideByZeroException, and int.MinValue % -1 throws OverflowException on .NET.
            return new Int32Value(firstValue % secondValue);
        }
        if (type == TypeCode.Int64)
        {
            if (isUnsigned)
            {
                ulong first = left.ToUInt64();
                ulong second = right.ToUInt64();
                return new Int64Value((long)(first % second));
            }
            long firstValue = left.ToInt64();
            long secondValue = right.ToInt64();
            return new Int64Value(firstValue % secondValue);
        }
        if (type == TypeCode.Single)
        {
            // Float remainder converts the operands directly, with no Resolve step and isUnsigned
            // unused. For example, -5.5f % 2f gives -1.5f, and a zero divisor gives NaN.
            return new FloatValue(left.ToSingle() % right.ToSingle());
        }
        if (type == TypeCode.Double)
        {
            return new DoubleValue(left.ToDouble() % right.ToDouble());
        }
        // Reached for any result code other than the four handled above.
        throw new InvalidOperationException();
    }
}
