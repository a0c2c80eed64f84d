public partial class BinaryArithmetic {
  /// <summary>
  /// Bitwise exclusive-or on the type that GetBinaryResultType picks for the pair. For Int32 and
  /// Int64, both sides are read at that width and combined bit by bit, so 6 ^ 3 gives 5. Any type
  /// code other than the four listed throws InvalidOperationException.
  /// </summary>
  private Operand Xor(Operand left, Operand right) {
    switch (GetBinaryResultType(left, right)) {
      case System.TypeCode.Int32:
        return new Int32Value(left.ToInt32() ^ right.ToInt32());
      case System.TypeCode.Int64:
        return new Int64Value(left.ToInt64() ^ right.ToInt64());
      case System.TypeCode.Single:
        return new FloatValue(System.IntPtr.Size != 4 ? 0f : float.NaN);
      case System.TypeCode.Double:
        return new DoubleValue(System.IntPtr.Size != 4 ? 0d : double.NaN);
      default:
        throw new System.InvalidOperationException();
    }
  }

  /// <summary>
  /// Uses the same dispatch as Xor, but combines the bits with or, so 6 | 3 gives 7.
  /// </summary>
  private Operand Or(Operand left, Operand right) {
    switch (GetBinaryResultType(left, right)) {
      case System.TypeCode.Int32:
        return new Int32Value(left.ToInt32() | right.ToInt32());
      case System.TypeCode.Int64:
        return new Int64Value(left.ToInt64() | right.ToInt64());
      case System.TypeCode.Single:
        return new FloatValue(System.IntPtr.Size != 4 ? 0f : float.NaN);
      case System.TypeCode.Double:
        return new DoubleValue(System.IntPtr.Size != 4 ? 0d : double.NaN);
      default:
        throw new System.InvalidOperationException();
    }
  }

  /// <summary>
  /// Uses the same dispatch as Xor, but combines the bits with and, so 6 &amp; 3 gives 2.
  /// </summary>
  private Operand And(Operand left, Operand right) {
    switch (GetBinaryResultType(left, right)) {
      case System.TypeCode.Int32:
        return new Int32Value(left.ToInt32() & right.ToInt32());
      case System.TypeCode.Int64:
        return new Int64Value(left.ToInt64() & right.ToInt64());
      case System.TypeCode.Single:
        return new FloatValue(System.IntPtr.Size != 4 ? 0f : float.NaN);
      case System.TypeCode.Double:
        return new DoubleValue(System.IntPtr.Size != 4 ? 0d : double.NaN);
      default:
        throw new System.InvalidOperationException();
    }
  }

  /// <summary>
  /// Three-way comparison that returns -1, 0 or 1. The branches run from the widest type down: a
  /// Double on either side makes both sides compare as double, then Single, Int64 and Int32 in
  /// turn. If neither type code is Object, Double, Single, Int64 or Int32 (both UInt64, for
  /// example), no branch runs and defaultResult is returned, clamped into -1..1.
  /// </summary>
  private int Compare(Operand left, Operand right, bool isUnsigned, int defaultResult) {
    int result = defaultResult;
    System.TypeCode leftType = left.GetTypeCode();
    System.TypeCode rightType = right.GetTypeCode();
    // Object operands are compared by reference only. The same instance, or two nulls, gives 0;
    // otherwise a non-null right side gives -1 and a null right side gives 1. No ordering of the
    // values themselves is tried.
    if (leftType == System.TypeCode.Object || rightType == System.TypeCode.Object) {
      object leftValue = left.GetValue();
      object rightValue = right.GetValue();
      if (leftValue == rightValue) {
        return 0;
      }

      if (rightValue != null) {
        return -1;
      }

      return 1;
    }

    if (leftType == System.TypeCode.Double || rightType == System.TypeCode.Double) {
      // double.CompareTo ranks NaN below every number and equal to another NaN, so a NaN operand
      // yields -1 or 0 instead of the unordered answer the < operator would give.
      result = left.ToDouble().CompareTo(right.ToDouble());
    }

    else if (leftType == System.TypeCode.Single || rightType == System.TypeCode.Single) {
      result = left.ToSingle().CompareTo(right.ToSingle());
    }

    else if (leftType == System.TypeCode.Int64 || rightType == System.TypeCode.Int64) {
      // With isUnsigned, both sides are read as unsigned. For two Int64Value operands, -1 becomes
      // 18446744073709551615 and so compares above 1, giving 1 instead of -1.
      if (!isUnsigned) {
        result = left.ToInt64().CompareTo(right.ToInt64());
      }

      else {
        result = left.ToUInt64().CompareTo(right.ToUInt64());
      }
    }

    else if (leftType == System.TypeCode.Int32 || rightType == System.TypeCode.Int32) {
      if (!isUnsigned) {
        result = left.ToInt32().CompareTo(right.ToInt32());
      }

      else {
        result = left.ToUInt32().CompareTo(right.ToUInt32());
      }
    }

    // CompareTo may return any magnitude, so the result is folded to exactly -1, 0 or 1.
    if (result < 0) {
      return -1;
    }

    if (result > 0) {
      result = 1;
    }

    return result;
  }

  private Operand BitwiseNot(Operand value) {
    // Only Int32 and Int64 operands are accepted; ~5 gives -6, and any other type throws
    // InvalidOperationException.
    System.TypeCode valueType = value.GetTypeCode();
    if (valueType == System.TypeCode.Int32) {
      return new Int32Value(~value.ToInt32());
    }

    if (valueType == System.TypeCode.Int64) {
      return new Int64Value(~value.ToInt64());
    }

    throw new System.InvalidOperationException();
  }

  private Operand Negate(Operand value) {
    // Accepts the four numeric type codes and keeps the operand's own width; anything else throws
    // InvalidOperationException.
    switch (value.GetTypeCode()) {
      case System.TypeCode.Int32:
        return new Int32Value(-value.ToInt32());
      case System.TypeCode.Int64:
        return new Int64Value(-value.ToInt64());
      case System.TypeCode.Single:
        return new FloatValue(-value.ToSingle());
      case System.TypeCode.Double:
        return new DoubleValue(-value.ToDouble());
      default:
        throw new System.InvalidOperationException();
    }
  }

  /// <summary>
  /// The shift count is masked to 31 or 63 bits, so a shift of 33 on an Int32 acts as a shift of 1.
  /// With isUnsigned, the value is read as unsigned and the vacated high bits fill with zeros.
  /// Otherwise the shift is arithmetic and copies the sign bit, so -8 shifted right by 1 gives -4.
  /// </summary>
  private Operand ShiftRight(Operand value, Operand shift, bool isUnsigned) {
    System.TypeCode valueType = value.GetTypeCode();
    if (valueType == System.TypeCode.Int32) {
      if (isUnsigned) {
        uint unsignedValue = value.ToUInt32();
        int unsignedShift = shift.ToInt32();
        return new Int32Value((int)(unsignedValue >> (unsignedShift & 31)));
      }

      int signedValue = value.ToInt32();
      int signedShift = shift.ToInt32();
      return new Int32Value(signedValue >> (signedShift & 31));
    }

    if (valueType == System.TypeCode.Int64) {
      if (isUnsigned) {
        ulong unsignedValue = value.ToUInt64();
        int unsignedShift = shift.ToInt32();
        return new Int64Value((long)(unsignedValue >> (unsignedShift & 63)));
      }

      long signedValue = value.ToInt64();
      int signedShift = shift.ToInt32();
      return new Int64Value(signedValue >> (signedShift & 63));
    }

    throw new System.InvalidOperationException();
  }

  /// <summary>
  /// Uses the same count masking as ShiftRight, so shifting an Int32 by 32 leaves it unchanged,
  /// because 32 &amp; 31 is 0. Only Int32 and Int64 are accepted.
  /// </summary>
  private Operand ShiftLeft(Operand value, Operand shift) {
    System.TypeCode valueType = value.GetTypeCode();
    if (valueType == System.TypeCode.Int32) {
      int intValue = value.ToInt32();
      int intShift = shift.ToInt32();
      return new Int32Value(intValue << (intShift & 31));
    }

    if (valueType != System.TypeCode.Int64) {
      throw new System.InvalidOperationException();
    }

    long longValue = value.ToInt64();
    int longShift = shift.ToInt32();
    return new Int64Value(longValue << (longShift & 63));
  }
}
