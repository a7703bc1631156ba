/*
 * Sets, clears, flips and counts bits of flag enums without knowing the enum type at compile time.
 * Each of the three bit operations reads the enum's underlying integer type and unboxes both the
 * value and the flag to it. It then applies OR, AND-NOT or XOR and boxes the result back to T, so
 * T and the flag must share that underlying type. SetFlag only chooses between AddFlag and
 * RemoveFlag.
 */
using System;

namespace cz.ZentaVia.Core.Extensions
{
    public static class EnumExtensions
    {
        public static T SetFlag<T>(this Enum e, T flag, Boolean isOn)
        {
            if (isOn)
            {
                return e.AddFlag(flag);
            }

            return e.RemoveFlag(flag);
        }

        public static T AddFlag<T>(this Enum e, T flag)
        {
            var type = e.GetType().GetEnumUnderlyingType();

            // Only Int32, Int64, UInt32, UInt64, Int16 and Byte are handled; enums based on SByte
            // or UInt16 reach the default branch and throw.
            switch (type.Name)
            {
                case nameof(Int32):
                    return (T) (Object) ((Int32) (Object) e | (Int32) (Object) flag);
                case nameof(Int64):
                    return (T) (Object) ((Int64) (Object) e | (Int64) (Object) flag);
                case nameof(UInt32):
                    return (T) (Object) ((UInt32) (Object) e | (UInt32) (Object) flag);
                case nameof(UInt64):
                    return (T) (Object) ((UInt64) (Object) e | (UInt64) (Object) flag);
                case nameof(Int16):
                    // Operators on Int16 and Byte yield int, so the result is narrowed before
                    // boxing; otherwise unboxing to an Int16- or Byte-based T would throw
                    // InvalidCastException.
                    return (T) (Object) (Int16) ((Int16) (Object) e | (Int16) (Object) flag);
                case nameof(Byte):
                    return (T) (Object) (Byte) ((Byte) (Object) e | (Byte) (Object) flag);
                default:
                    throw new NotImplementedException("Invalid enum type");
            }
        }

        public static T RemoveFlag<T>(this Enum e, T flag)
        {
            var type = e.GetType().GetEnumUnderlyingType();

            switch (type.Name)
            {
                case nameof(Int32):
                    // Example: value 0b0110 with flag 0b0010 gives 0b0100; a flag bit that was not
                    // set leaves the value unchanged.
                    return (T) (Object) ((Int32) (Object) e & ~(Int32) (Object) flag);
                case nameof(Int64):
                    return (T) (Object) ((Int64) (Object) e & ~(Int64) (Object) flag);
                case nameof(UInt32):
                    return (T) (Object) ((UInt32) (Object) e & ~(UInt32) (Object) flag);
                case nameof(UInt64):
                    return (T) (Object) ((UInt64) (Object) e & ~(UInt64) (Object) flag);
                case nameof(Int16):
                    return (T) (Object) (Int16) ((Int16) (Object) e & ~(Int16) (Object) flag);
                case nameof(Byte):
                    return (T) (Object) (Byte) ((Byte) (Object) e & ~(Byte) (Object) flag);
                default:
                    throw new NotImplementedException("Invalid enum type");
            }
        }

        public static T ToggleFlag<T>(this Enum e, T flag)
        {
            var type = e.GetType().GetEnumUnderlyingType();

            switch (type.Name)
            {
                case nameof(Int32):
                    // XOR flips each flag bit: value 0b0110 with flag 0b0011 gives 0b0101.
                    return (T) (Object) ((Int32) (Object) e ^ (Int32) (Object) flag);
                case nameof(Int64):
                    return (T) (Object) ((Int64) (Object) e ^ (Int64) (Object) flag);
                case nameof(UInt32):
                    return (T) (Object) ((UInt32) (Object) e ^ (UInt32) (Object) flag);
                case nameof(UInt64):
                    return (T) (Object) ((UInt64) (Object) e ^ (UInt64) (Object) flag);
                case nameof(Int16):
                    return (T) (Object) (Int16) ((Int16) (Object) e ^ (Int16) (Object) flag);
                case nameof(Byte):
                    return (T) (Object) (Byte) ((Byte) (Object) e ^ (Byte) (Object) flag);
                default:
                    throw new NotImplementedException("Invalid enum type");
            }
        }
        
        public static int GetFlagsCount(this Enum e)
        {
            int count = 0;
            ulong value = Convert.ToUInt64(e);
            // Each pass clears the lowest set bit, so the loop runs once per set bit: 0b1011
            // becomes 0b1010, then 0b1000, then 0, counting 3.
            while (value != 0)
            {
                value &= (value - 1);
                count++;
            }

            return count;
        }
    }
}
