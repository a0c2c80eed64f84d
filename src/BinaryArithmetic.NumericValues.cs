/*
 * These are the numeric operand classes for int, long, float and double, which the arithmetic code
 * reads through the ConvertibleValue surface. Each class offers two conversion paths. The To*
 * accessors are plain casts with no checked keyword. ConvertTo converts to a requested System.Type
 * inside checked expressions, so values out of range raise OverflowException, and a type code
 * without a case raises ArgumentException. The isUnsigned flag makes the integer operands read
 * their stored bits as unsigned before narrowing. Resolve maps a signed operand to the unsigned
 * operand of the same width. Wherever IntPtr or UIntPtr appears, the process pointer size chooses
 * a 32-bit or 64-bit representation.
 */
using System;
using System.Reflection.Emit;

public partial class BinaryArithmetic
{
	
	#region Int
	
	private sealed partial class Int32Value : ConvertibleValue
	{
		/// <summary>
		/// The int's bits are first read as uint, so the value is zero-extended: -1 gives
		/// 4294967295, not ulong.MaxValue.
		/// </summary>
		public override ulong ToUInt64() { return (uint)intValue; }
		public override float ToSingle() { return intValue; }
		public override double ToDouble() { return intValue; }
		public override IntPtr ToIntPtr() { return new IntPtr(intValue); }
		public override UIntPtr ToUIntPtr() { return new UIntPtr((uint)intValue); }
		/// <summary>
		/// Keeps the same 32 bits but reinterprets them as unsigned, so -1 becomes UInt32Value
		/// 4294967295.
		/// </summary>
		public override Operand Resolve() { return new UInt32Value((uint)intValue); }
		/// <summary>
		/// Inside a checked expression, the (uint) step itself throws for a negative value. So with
		/// isUnsigned, every checked branch raises OverflowException for any negative input. The
		/// unchecked branches (Int64, UInt32, UInt64, Double and the 64-bit IntPtr) zero-extend
		/// instead, so -1 becomes 4294967295. Unlisted targets such as Single or Boolean throw
		/// ArgumentException.
		/// </summary>
		public override object ConvertTo(Type type, bool isUnsigned)
		{
			if(type == typeof(IntPtr))
			{
				// On a 32-bit process, a negative value with isUnsigned throws at the checked
				// (uint) step.
				if(IntPtr.Size == 4)
					return new IntPtr(isUnsigned ? checked((int)(uint)intValue) : intValue);
				return new IntPtr(isUnsigned ? (long)(uint)intValue : intValue);
			}
			// Without isUnsigned, a negative value throws OverflowException. With it, the bits are
			// reinterpreted, so -1 becomes 4294967295.
			if(type == typeof(UIntPtr))
				return new UIntPtr(isUnsigned ? (uint)intValue : checked((uint)intValue));
			
			switch(Type.GetTypeCode(type))
			{
				case TypeCode.SByte  : return isUnsigned ? checked((sbyte )(uint)intValue) : checked((sbyte )intValue);
				case TypeCode.Int16  : return isUnsigned ? checked((short )(uint)intValue) : checked((short )intValue);
				case TypeCode.Int32  : return isUnsigned ? checked((int   )(uint)intValue) : intValue;
				case TypeCode.Int64  : return isUnsigned ? (long)(uint)intValue : intValue;
				case TypeCode.Byte   : return isUnsigned ? checked((byte  )(uint)intValue) : checked((byte  )intValue);
				case TypeCode.UInt16 : return isUnsigned ? checked((ushort)(uint)intValue) : checked((ushort)intValue);
				case TypeCode.UInt32 : return isUnsigned ? (uint)intValue : checked((uint  )intValue);
				case TypeCode.UInt64 : return isUnsigned ? (ulong)(uint)intValue : checked((ulong )intValue);
				case TypeCode.Double : return isUnsigned ? (double)(uint)intValue : intValue;
			}
			throw new ArgumentException();
		}
	}
	#endregion
	
	#region Long
	private sealed partial class Int64Value : ConvertibleValue
	{
		private long longValue;
		public override Type GetNativeType() { return typeof(long); }
		public override TypeCode GetTypeCode() { return TypeCode.Int64; }
		/// <summary>
		/// Reinterprets the 64 bits as unsigned, so -1 becomes UInt64Value 18446744073709551615.
		/// </summary>
		public override Operand Resolve() { return new UInt64Value((ulong)longValue); }
		public override Operand Clone() { return new Int64Value(longValue); }
		public override object GetValue() { return longValue; }
		public override void SetValue(object value) { longValue = System.Convert.ToInt64(value); }
		/// <summary>
		/// Casting to ulong and testing for greater than zero is the same as testing for non-zero,
		/// so negative values are true as well.
		/// </summary>
		public override bool ToBoolean() { return unchecked((ulong)longValue > 0U); }
		public override char ToChar() { return (char)longValue; }
		/// <summary>
		/// Unlike ConvertTo, these narrowing casts carry no checked keyword. Under the default
		/// unchecked context, 300 read as a byte gives 44.
		/// </summary>
		public override byte ToByte() { return (byte)longValue; }
		public override sbyte ToSByte() { return (sbyte)longValue; }
		public override short ToInt16() { return (short)longValue; }
		public override int ToInt32() { return (int)longValue; }
		public override long ToInt64() { return longValue; }
		public override ushort ToUInt16() { return (ushort)longValue; }
		public override uint ToUInt32() { return (uint)longValue; }
		public override ulong ToUInt64() { return (ulong)longValue; }
		public override float ToSingle() { return longValue; }
		public override double ToDouble() { return longValue; }
		/// <summary>
		/// On a 32-bit process only the low 32 bits survive the int cast.
		/// </summary>
		public override IntPtr ToIntPtr() { return new IntPtr(IntPtr.Size == 4 ? (int)longValue : longValue); }
		public override UIntPtr ToUIntPtr() {
			if(UIntPtr.Size != 4) return new UIntPtr((ulong)longValue);
			return new UIntPtr((uint)longValue);
		}
		/// <summary>
		/// With isUnsigned, the checked (ulong) step throws for any negative value. The UInt64 and
		/// Double branches are unchecked and wrap instead, so -1 becomes 18446744073709551615.
		/// Without isUnsigned, each narrowing is range-checked against the signed value. Unlisted
		/// targets throw ArgumentException.
		/// </summary>
		public override object ConvertTo(Type type, bool isUnsigned)
		{
			// The IntPtr is always built from a long, whatever the process pointer size.
			if(type == typeof(IntPtr))
				return new IntPtr(isUnsigned ? checked((long)(ulong)longValue) : longValue);
			if(type == typeof(UIntPtr))
				return new UIntPtr(isUnsigned ? (ulong)longValue : checked((ulong)longValue));
			
			switch(Type.GetTypeCode(type))
			{
				case TypeCode.SByte  : return isUnsigned ? checked((sbyte )(ulong)longValue) : checked((sbyte )longValue);
				case TypeCode.Int16  : return isUnsigned ? checked((short )(ulong)longValue) : checked((short )longValue);
				case TypeCode.Int32  : return isUnsigned ? checked((int   )(ulong)longValue) : checked((int   )longValue);
				case TypeCode.Int64  : return isUnsigned ? checked((long  )(ulong)longValue) : longValue;
				case TypeCode.Byte   : return isUnsigned ? checked((byte  )(ulong)longValue) : checked((byte  )longValue);
				case TypeCode.UInt16 : return isUnsigned ? checked((ushort)(uint)longValue) : checked((ushort)longValue);
				case TypeCode.UInt32 : return isUnsigned ? checked((uint  )(ulong)longValue) : checked((uint  )longValue);
				case TypeCode.UInt64 : return isUnsigned ? (ulong)longValue : checked((ulong )longValue);
				case TypeCode.Double : return isUnsigned ? (double)(ulong)longValue : longValue;
			}
			throw new ArgumentException();
		}
	}
	#endregion
	
	#region Float
	/// <summary>
	/// Float operand. Its integer accessors truncate toward zero, and ConvertTo range-checks each
	/// integer target.
	/// </summary>
	private sealed class FloatValue : ConvertibleValue
	{
		private float floatValue;
		public FloatValue(float value) { floatValue = value; }
		public override Type GetNativeType() { return typeof(float); }
		public override TypeCode GetTypeCode() { return TypeCode.Single; }
		public override Operand Clone() { return new FloatValue(floatValue); }
		public override object GetValue() { return floatValue; }
		public override void SetValue(object value) { floatValue = System.Convert.ToSingle(value); }
		public override bool ToBoolean() { return System.Convert.ToBoolean(floatValue); }
		public override sbyte ToSByte() { return (sbyte)floatValue; }
		public override short ToInt16() { return (short)floatValue; }
		public override int ToInt32() { return (int)floatValue; }
		public override long ToInt64() { return (long)floatValue; }
		/// <summary>
		/// Goes through ushort, so the char is the UTF-16 code unit at that truncated value.
		/// </summary>
		public override char ToChar() { return (char)(ushort)floatValue; }
		public override byte ToByte() { return (byte)floatValue; }
		public override ushort ToUInt16() { return (ushort)floatValue; }
		public override uint ToUInt32() { return (uint)floatValue; }
		public override ulong ToUInt64() { return (ulong)floatValue; }
		public override float ToSingle() { return floatValue; }
		public override double ToDouble() { return floatValue; }
		public override IntPtr ToIntPtr() { return new IntPtr(IntPtr.Size == 4 ? (int)floatValue : (long)floatValue); }
		public override UIntPtr ToUIntPtr()
		{
			return new UIntPtr(IntPtr.Size == 4 ? (uint)floatValue : (ulong)floatValue);
		}
		/// <summary>
		/// Every integer target is converted inside checked, so NaN, infinity or an out-of-range
		/// value throws OverflowException, while fractions truncate, so 3.7f gives 3. isUnsigned
		/// matters only for SByte and Int16, which pass through uint; a negative input such as -1f
		/// then throws even though it would fit. There is no Single case, so converting to float
		/// throws ArgumentException.
		/// </summary>
		public override object ConvertTo(Type type, bool isUnsigned)
		{
			checked
			{
				if(type == typeof(IntPtr))
					return new IntPtr((long)floatValue);
			}
			
			// isUnsigned is ignored here, and a negative value throws OverflowException.
			if(type == typeof(UIntPtr))
				return new UIntPtr(checked((ulong)floatValue));
			TypeCode typeCode = Type.GetTypeCode(type);
			switch(typeCode)
			{
				case TypeCode.SByte   : return isUnsigned ? checked((sbyte)(uint)floatValue) : checked((sbyte)floatValue);
				case TypeCode.Int16   : return isUnsigned ? checked((short)(uint)floatValue) : checked((short)floatValue);
				case TypeCode.Int32   : return checked((int   )floatValue);
				case TypeCode.Int64   : return checked((long  )floatValue);
				case TypeCode.Byte    : return checked((byte  )floatValue);
				case TypeCode.UInt16  : return checked((ushort)floatValue);
				case TypeCode.UInt32  : return checked((uint  )floatValue);
				case TypeCode.UInt64  : return checked((ulong )floatValue);
				case TypeCode.Double  : return (double)floatValue;
			}
			throw new ArgumentException();
		}
	}
	#endregion
	
	#region Double
	
	private sealed partial class DoubleValue : ConvertibleValue
	{
		private double doubleValue;
		public override Type GetNativeType() { return typeof(double); }
		public override TypeCode GetTypeCode() { return TypeCode.Double; }
		public override Operand Clone() { return new DoubleValue(doubleValue); }
		public override object GetValue() { return doubleValue; }
		/// <summary>
		/// A direct unbox is used, so the argument must be a boxed double. A boxed int or float
		/// throws InvalidCastException, unlike the Convert-based setters of the other operands.
		/// </summary>
		public override void SetValue(object value) { doubleValue = (double)value; }
		public override bool ToBoolean() { return System.Convert.ToBoolean(doubleValue); }
		public override sbyte ToSByte() { return (sbyte)doubleValue; }
		public override short ToInt16() { return (short)doubleValue; }
		public override int ToInt32() { return (int)doubleValue; }
		public override long ToInt64() { return (long)doubleValue; }
		/// <summary>
		/// Goes through ushort, so the char is the UTF-16 code unit at that truncated value.
		/// </summary>
		public override char ToChar() { return (char)(ushort)doubleValue; }
		public override byte ToByte() { return (byte)doubleValue; }
		public override ushort ToUInt16() { return (ushort)doubleValue; }
		public override uint ToUInt32() { return (uint)doubleValue; }
	}
	#endregion
}
