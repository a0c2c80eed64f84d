/*
 * These classes complete the double operand and define operands for strings, the small and
 * unsigned integers, bool, char, arbitrary objects, pointers, value types and arrays. Operands
 * that derive straight from Operand supply AsPrimitive, which widens or reinterprets them into
 * Int32Value or Int64Value so that arithmetic runs at one of those two widths. The operands that
 * hold references report TypeCode.Object where they override it, and test for null in ToBoolean,
 * so Compare treats them by reference. TypedValue keeps a boxed pointer together with an integer
 * operand built from its address. SetValue rebuilds that integer operand, and the numeric
 * conversions are delegated to it.
 */
using System;
using System.Reflection;

public partial class BinaryArithmetic {

	private sealed partial class DoubleValue : BinaryArithmetic.ConvertibleValue {

		public override ulong ToUInt64() {

			return (ulong)this.doubleValue;

		}

		public override float ToSingle() {

			return (float)this.doubleValue;

		}

		public override double ToDouble() {

			return this.doubleValue;

		}

		/// <summary>
		/// On a 32-bit process the value is truncated through int before the IntPtr is built.
		/// </summary>
		public override nint ToIntPtr() {

			long value;
			if (System.IntPtr.Size != 4) value = (long)this.doubleValue; else value = (int)this.doubleValue;
			return new System.IntPtr(value);

		}

		public override nuint ToUIntPtr() {

			ulong value;
			if (System.IntPtr.Size != 4) value = (ulong)this.doubleValue; else value = (uint)this.doubleValue;
			return new System.UIntPtr(value);

		}

		/// <summary>
		/// Follows the same rules as the float ConvertTo, but adds Single and Double cases. Because
		/// checked does not affect floating-point narrowing, 1e300 converted to Single gives
		/// infinity instead of throwing.
		/// </summary>
		public override object ConvertTo(System.Type type, bool isUnsigned) {

			if (type == typeof(System.IntPtr)) return new System.IntPtr(checked((long)this.doubleValue));
			if (type == typeof(System.UIntPtr)) return new System.UIntPtr(checked((ulong)this.doubleValue));
			switch (System.Type.GetTypeCode(type)) {

				case System.TypeCode.SByte:

				// With isUnsigned the value passes through a checked uint first: -1.0 throws at
				// the uint step, and 200.0 throws at the sbyte step.
				if (!isUnsigned) return checked((sbyte)this.doubleValue);
				return checked((sbyte)(uint)this.doubleValue);

				case System.TypeCode.Int16:

				if (!isUnsigned) return checked((short)this.doubleValue);
				return checked((short)(uint)this.doubleValue);

				case System.TypeCode.Int32:

				return checked((int)this.doubleValue);

				case System.TypeCode.Int64:

				return checked((long)this.doubleValue);

				case System.TypeCode.Byte:

				return checked((byte)this.doubleValue);

				case System.TypeCode.UInt16:

				return checked((ushort)this.doubleValue);

				case System.TypeCode.UInt32:

				return checked((uint)this.doubleValue);

				case System.TypeCode.UInt64:

				return checked((ulong)this.doubleValue);

				case System.TypeCode.Single:

				return (float)this.doubleValue;

				case System.TypeCode.Double:

				return this.doubleValue;
			}
			throw new System.ArgumentException();

		}
	}

	private sealed partial class StringValue : BinaryArithmetic.ConvertibleValue {

		/// <summary>
		/// May be null, which SetValue keeps rather than turning into an empty string.
		/// </summary>
		private string text;

		public override System.Type GetNativeType() {

			return typeof(string);

		}

		/// <summary>
		/// Reporting Object sends strings down the reference path of Compare, so two equal texts
		/// held in different instances are not 0 there.
		/// </summary>
		public override System.TypeCode GetTypeCode() {

			return System.TypeCode.Object;

		}

		public override BinaryArithmetic.Operand Clone() {

			return new BinaryArithmetic.StringValue(this.text);

		}

		public override object GetValue() {

			return this.text;

		}

		public override void SetValue(object val) {

			string converted;
			if (val == null) converted = null; else converted = System.Convert.ToString(val);
			this.text = converted;
		}

		/// <summary>
		/// Any non-null string counts as true, including an empty one.
		/// </summary>
		public override bool ToBoolean() {

			return this.text != null;

		}

		public override string ToString() {

			return this.text;

		}
	}

	/// <summary>
	/// Derives from Operand rather than ConvertibleValue, so AsPrimitive supplies the
	/// ConvertibleValue that arithmetic uses.
	/// </summary>
	private sealed class Int16Value : Operand {

		private short shortValue;

		public Int16Value(short shortValue) {

			this.shortValue = shortValue;

		}

		public override System.Type GetNativeType() {

			return typeof(short);

		}

		public override BinaryArithmetic.Operand Clone() {

			return new BinaryArithmetic.Int16Value(this.shortValue);

		}

		public override object GetValue() {

			return this.shortValue;

		}

		public override void SetValue(object val) {

			this.shortValue = System.Convert.ToInt16(val);

		}

		/// <summary>
		/// Sign-extends into an Int32Value, so -1 stays -1.
		/// </summary>
		public override BinaryArithmetic.ConvertibleValue AsPrimitive() {

			return new BinaryArithmetic.Int32Value(this.ToInt32());

		}

		public override sbyte ToSByte() {

			return (sbyte)this.shortValue;

		}

		public override byte ToByte() {

			return (byte)this.shortValue;

		}

		public override short ToInt16() {

			return this.shortValue;

		}

		public override ushort ToUInt16() {

			return (ushort)this.shortValue;

		}

		public override int ToInt32() {

			return this.shortValue;

		}

		public override uint ToUInt32() {

			return (uint)this.shortValue;

		}
	}

	private sealed class UInt16Value : Operand {

		/// <summary>
		/// Holds values from 0 to 65535.
		/// </summary>
		private ushort ushortValue;

		public UInt16Value(ushort ushortValue) {

			this.ushortValue = ushortValue;

		}

		public override System.Type GetNativeType() {

			return typeof(ushort);

		}

		public override BinaryArithmetic.Operand Clone() {

			return new BinaryArithmetic.UInt16Value(this.ushortValue);

		}

		public override object GetValue() {

			return this.ushortValue;

		}

		public override void SetValue(object val) {

			this.ushortValue = System.Convert.ToUInt16(val);

		}

		/// <summary>
		/// Zero-extends into an Int32Value, so 65535 stays 65535.
		/// </summary>
		public override BinaryArithmetic.ConvertibleValue AsPrimitive() {

			return new BinaryArithmetic.Int32Value(this.ToInt32());

		}

		public override sbyte ToSByte() {

			return (sbyte)this.ushortValue;

		}

		public override byte ToByte() {

			return (byte)this.ushortValue;

		}

		public override short ToInt16() {

			return (short)this.ushortValue;

		}

		public override ushort ToUInt16() {

			return this.ushortValue;

		}

		public override int ToInt32() {

			return this.ushortValue;

		}

		public override uint ToUInt32() {

			return (uint)this.ushortValue;

		}
	}

	private sealed partial class BooleanValue : Operand {

		private bool boolValue;

		public override System.Type GetNativeType() {

			return typeof(bool);

		}

		public override BinaryArithmetic.Operand Clone() {

			return new BinaryArithmetic.BooleanValue(this.boolValue);

		}

		public override object GetValue() {

			return this.boolValue;

		}

		public override void SetValue(object val) {

			this.boolValue = System.Convert.ToBoolean(val);

		}

		/// <summary>
		/// Wraps the ToInt32 result, which is 1 for true and 0 for false.
		/// </summary>
		public override BinaryArithmetic.ConvertibleValue AsPrimitive() {

			return new BinaryArithmetic.Int32Value(ToInt32());

		}

		public override int ToInt32() {

			if (!boolValue) return 0;
			return 1;

		}
	}

	private sealed class CharValue : Operand {

		private char charValue;

		public CharValue(char charValue) {

			this.charValue = charValue;

		}

		public override System.Type GetNativeType() {

			return typeof(char);

		}

		public override BinaryArithmetic.Operand Clone() {

			return new BinaryArithmetic.CharValue(this.charValue);

		}

		public override object GetValue() {

			return this.charValue;

		}

		public override void SetValue(object val) {

			charValue = System.Convert.ToChar(val);

		}

		/// <summary>
		/// Widens the UTF-16 code unit into an Int32Value, so 'A' gives 65.
		/// </summary>
		public override BinaryArithmetic.ConvertibleValue AsPrimitive() {

			return new BinaryArithmetic.Int32Value(ToInt32());

		}

		public override sbyte ToSByte() {

			return (sbyte)this.charValue;

		}

		public override byte ToByte() {

			return (byte)this.charValue;

		}

		public override short ToInt16() {

			return (short)this.charValue;

		}

		public override ushort ToUInt16() {

			return this.charValue;

		}

		public override int ToInt32() {

			return this.charValue;

		}

		public override uint ToUInt32() {

			return this.charValue;

		}
	}

	private sealed class ByteValue : Operand {

		private byte byteValue;

		public ByteValue(byte byteValue) {

			this.byteValue = byteValue;

		}

		public override System.Type GetNativeType() {

			return typeof(byte);

		}

		public override BinaryArithmetic.Operand Clone() {

			return new BinaryArithmetic.ByteValue(this.byteValue);

		}

		public override object GetValue() {

			return this.byteValue;

		}

		public override void SetValue(object val) {

			this.byteValue = System.Convert.ToByte(val);

		}

		/// <summary>
		/// Zero-extends the 0..255 value into an Int32Value.
		/// </summary>
		public override BinaryArithmetic.ConvertibleValue AsPrimitive() {

			return new BinaryArithmetic.Int32Value(this.ToInt32());

		}

		public override sbyte ToSByte() {

			return (sbyte)this.byteValue;

		}

		public override byte ToByte() {

			return this.byteValue;

		}

		public override short ToInt16() {

			return this.byteValue;

		}

		public override ushort ToUInt16() {

			return this.byteValue;

		}

		public override int ToInt32() {

			return this.byteValue;

		}

		public override uint ToUInt32() {

			return this.byteValue;

		}
	}

	private sealed class SByteValue : Operand {

		private sbyte sbyteValue;

		public SByteValue(sbyte sbyteValue) {

			this.sbyteValue = sbyteValue;

		}

		public override System.Type GetNativeType() {

			return typeof(sbyte);

		}

		public override BinaryArithmetic.Operand Clone() {

			return new BinaryArithmetic.SByteValue(this.sbyteValue);

		}

		public override object GetValue() {

			return this.sbyteValue;

		}

		public override void SetValue(object val) {

			this.sbyteValue = System.Convert.ToSByte(val);

		}

		/// <summary>
		/// Sign-extends into an Int32Value, so -5 stays -5.
		/// </summary>
		public override BinaryArithmetic.ConvertibleValue AsPrimitive() {

			return new BinaryArithmetic.Int32Value(this.ToInt32());

		}

		public override sbyte ToSByte() {

			return this.sbyteValue;

		}

		public override byte ToByte() {

			return (byte)this.sbyteValue;

		}

		public override short ToInt16() {

			return this.sbyteValue;

		}

		public override ushort ToUInt16() {

			return (ushort)this.sbyteValue;

		}

		public override int ToInt32() {

			return this.sbyteValue;

		}

		public override uint ToUInt32() {

			return (uint)this.sbyteValue;

		}
	}

	private sealed class UInt32Value : Operand {

		private uint uintValue;

		public UInt32Value(uint uintValue) {

			this.uintValue = uintValue;

		}

		public override System.Type GetNativeType() {

			return typeof(uint);

		}

		public override BinaryArithmetic.Operand Clone() {

			return new BinaryArithmetic.UInt32Value(this.uintValue);

		}

		public override object GetValue() {

			return this.uintValue;

		}

		public override void SetValue(object val) {

			this.uintValue = System.Convert.ToUInt32(val);

		}

		/// <summary>
		/// ToInt32 is a plain (int) cast, so under the default unchecked context 4294967295 is
		/// carried as Int32 -1. Int32Value.Resolve reads those same bits back as UInt32Value.
		/// </summary>
		public override BinaryArithmetic.ConvertibleValue AsPrimitive() {

			return new BinaryArithmetic.Int32Value(this.ToInt32());

		}

		public override sbyte ToSByte() {

			return (sbyte)this.uintValue;

		}

		public override byte ToByte() {

			return (byte)this.uintValue;

		}

		public override short ToInt16() {

			return (short)this.uintValue;

		}

		public override ushort ToUInt16() {

			return (ushort)this.uintValue;

		}

		public override int ToInt32() {

			return (int)this.uintValue;

		}

		public override uint ToUInt32() {

			return this.uintValue;

		}
	}

	private sealed class UInt64Value : Operand {

		private ulong ulongValue;

		public UInt64Value(ulong ulongValue) {

			this.ulongValue = ulongValue;

		}

		public override System.Type GetNativeType() {

			return typeof(ulong);

		}

		public override BinaryArithmetic.Operand Clone() {

			return new BinaryArithmetic.UInt64Value(this.ulongValue);

		}

		public override object GetValue() {

			return this.ulongValue;

		}

		public override void SetValue(object val) {

			this.ulongValue = System.Convert.ToUInt64(val);

		}

		/// <summary>
		/// ToInt64 is a plain (long) cast, so ulong.MaxValue is carried as Int64 -1.
		/// Int64Value.Resolve maps the bits back to UInt64Value.
		/// </summary>
		public override BinaryArithmetic.ConvertibleValue AsPrimitive() {

			return new BinaryArithmetic.Int64Value(ToInt64());

		}

		public override sbyte ToSByte() {

			return (sbyte)this.ulongValue;

		}

		public override byte ToByte() {

			return (byte)this.ulongValue;

		}

		public override short ToInt16() {

			return (short)this.ulongValue;

		}

		public override ushort ToUInt16() {

			return (ushort)this.ulongValue;

		}

		public override int ToInt32() {

			return (int)this.ulongValue;

		}

		public override uint ToUInt32() {

			return (uint)this.ulongValue;

		}

		public override long ToInt64() {

			return (long)this.ulongValue;

		}

		public override ulong ToUInt64() {

			return this.ulongValue;

		}
	}

	/// <summary>
	/// Wraps any reference. The Object type code makes Compare use reference identity only.
	/// </summary>
	private sealed class ObjectValue : ConvertibleValue {

		private object objectValue;

		public ObjectValue(object objectValue) {

			this.objectValue = objectValue;

		}

		public override System.Type GetNativeType() {

			return typeof(object);

		}

		public override System.TypeCode GetTypeCode() {

			return System.TypeCode.Object;

		}

		public override BinaryArithmetic.Operand Clone() {

			return new BinaryArithmetic.ObjectValue(this.objectValue);

		}

		public override object GetValue() {

			return this.objectValue;

		}

		public override void SetValue(object val) {

			this.objectValue = val;

		}

		/// <summary>
		/// True for any non-null reference, whatever the value is.
		/// </summary>
		public override bool ToBoolean() {

			return this.objectValue != null;

		}
	}

	private sealed partial class TypedValue : ConvertibleValue {

		/// <summary>
		/// A boxed pointer, or null. GetValue returns it and ToPointer unboxes it.
		/// </summary>
		private object reference;
		/// <summary>
		/// The type that GetNativeType reports. It is handed on unchanged by Clone.
		/// </summary>
		private System.Type targetType;
		/// <summary>
		/// An integer copy of the address, used by every numeric accessor and by ConvertTo.
		/// SetValue replaces it alongside reference so that the two stay in step.
		/// </summary>
		private BinaryArithmetic.Operand inner;

		/// <summary>
		/// Turns a boxed pointer into an Int32Value or Int64Value that matches the process pointer
		/// size. A null argument gives address zero. Pointer.Unbox expects a boxed pointer.
		/// </summary>
		private static unsafe BinaryArithmetic.Operand CreateFromPointer(object arg) {

			System.IntPtr ptr;
			if (arg == null) ptr = System.IntPtr.Zero; else ptr = new System.IntPtr(System.Reflection.Pointer.Unbox(arg));
			if (System.IntPtr.Size == 4) return new BinaryArithmetic.Int32Value(ptr.ToInt32());
			return new BinaryArithmetic.Int64Value(ptr.ToInt64());
		}

		public override System.Type GetNativeType() {

			return this.targetType;

		}

		/// <summary>
		/// Reports an unsigned code whose width matches the process pointer size.
		/// </summary>
		public override System.TypeCode GetTypeCode() {

			if (System.IntPtr.Size != 4) return System.TypeCode.UInt64;
			return System.TypeCode.UInt32;

		}

		public override BinaryArithmetic.Operand Clone() {

			return new BinaryArithmetic.TypedValue(this.reference, this.targetType);

		}

		public override object GetValue() {

			return this.reference;

		}

		/// <summary>
		/// Updates both fields, so later conversions see the new address.
		/// </summary>
		public override void SetValue(object val) {

			this.reference = val;
			this.inner = CreateFromPointer(val);

		}

		public override bool ToBoolean() {

			return this.reference != null;

		}

		public override sbyte ToSByte() {

			return this.inner.ToSByte();

		}

		public override short ToInt16() {

			return this.inner.ToInt16();

		}

		public override int ToInt32() {

			return this.inner.ToInt32();

		}

		public override long ToInt64() {

			return this.inner.ToInt64();

		}

		public override byte ToByte() {

			return this.inner.ToByte();

		}

		public override ushort ToUInt16() {

			return this.inner.ToUInt16();

		}

		public override uint ToUInt32() {

			return this.inner.ToUInt32();

		}

		public override ulong ToUInt64() {

			return this.inner.ToUInt64();

		}

		public override float ToSingle() {

			return this.inner.ToSingle();

		}

		public override double ToDouble() {

			return this.inner.ToDouble();

		}

		public override nint ToIntPtr() {

			return this.inner.ToIntPtr();

		}

		public override nuint ToUIntPtr() {

			return this.inner.ToUIntPtr();

		}

		/// <summary>
		/// Unboxes reference directly rather than going through inner.
		/// </summary>
		public override unsafe void* ToPointer() {

			return System.Reflection.Pointer.Unbox(this.reference);

		}

		/// <summary>
		/// Delegates to the integer operand, so the conversion follows the Int32Value or Int64Value
		/// rules for the address.
		/// </summary>
		public override object ConvertTo(System.Type type, bool isUnsigned) {

			return this.inner.ConvertTo(type, isUnsigned);

		}
	}

	private sealed partial class ValueTypeValue : BinaryArithmetic.ConvertibleValue {

		/// <summary>
		/// Either null or a boxed value type, as SetValue enforces.
		/// </summary>
		private object boxed;

		public override System.Type GetNativeType() {

			// Reports System.ValueType for every operand of this class, not the runtime type of
			// the boxed value.
			return typeof(System.ValueType);

		}

		public override BinaryArithmetic.Operand Clone() {

			return new BinaryArithmetic.ValueTypeValue(this.boxed);

		}

		public override object GetValue() {

			return this.boxed;

		}

		public override void SetValue(object val) {

			// Accepts null or any value type. A reference type throws ArgumentException and leaves
			// boxed as it was.
			if (val != null && !(val is System.ValueType)) throw new System.ArgumentException();
			this.boxed = val;

		}
	}

	private sealed partial class ArrayValue : BinaryArithmetic.ConvertibleValue {

		/// <summary>
		/// The wrapped array, reported as plain System.Array whatever its element type.
		/// </summary>
		private System.Array array;

		public override System.Type GetNativeType() {

			return typeof(System.Array);

		}
	}
}
