/*
 * Wraps a long in a serializable struct whose +, -, *, ++ and -- clamp to long.MaxValue or
 * long.MinValue instead of wrapping. Each of those operators computes in a checked context,
 * catches the overflow and picks the bound from the operand signs. Overloads that take a plain
 * long wrap it and delegate to the CheckedLong version. Division, remainder, bitwise and
 * comparison operators pass straight through to long. Implicit conversions in both directions let
 * the type mix with long.
 */
using System;

/// <summary>
/// ãƒ‡ãƒãƒƒã‚°æ™‚ã¯è¨ˆç®—æ™‚ã«ã‚ªãƒ¼ãƒãƒ¼ãƒ•ãƒ­ãƒ¼ã‚’æ¤œçŸ¥ã—ã€ã‚ªãƒ¼ãƒãƒ¼ãƒ•ãƒ­ãƒ¼ã—ãªã„å ´åˆã¯é€šå¸¸é€šã‚Šã®è¨ˆç®—ã‚’è¡Œã„ã‚¯ãƒ©ãƒƒã‚·ãƒ¥ã‚’æ„å›³çš„ã«ç™ºç”Ÿã•ã›ã‚‹
/// ãƒªãƒªãƒ¼ã‚¹æ™‚ã¯ã€ã‚ªãƒ¼ãƒãƒ¼ãƒ•ãƒ­ãƒ¼ã›ãšã«ã€Max,Min or upper,lower å€¤ã‚’è¿”ã™
/// </summary>
[System.Serializable]
public struct CheckedLong 
: IComparable
{
	/// <summary>
	/// The only state. default(CheckedLong) holds 0, and the field is public, so callers can set it
	/// without going through any operator.
	/// </summary>
	public long Value;

	public CheckedLong(long value)
	{
		Value = value;
	}

	public static long MaxValue {get{ return long.MaxValue;}}
	public static long MinValue {get{ return long.MinValue;}}

	public static long Zero {get{ return 0; }}

	#region IComparable
	/// <summary>
	/// A boxed CheckedLong compares by value. Anything else goes to long.CompareTo(object), which
	/// accepts a boxed long or null and throws ArgumentException for other types.
	/// </summary>
	public int CompareTo(object other)
	{
		if (other is CheckedLong)
			return Value.CompareTo(((CheckedLong)other).Value);
		return Value.CompareTo(other);
	}
	public System.TypeCode GetTypeCode()
	{
		return Convert.GetTypeCode(Value);
	}
	#endregion

	/// <summary>
	/// Clamps only from above: 3000000000 returns int.MaxValue, and every other value goes through
	/// a plain (int) cast.
	/// </summary>
	public int ToInt(){
		if (Value > int.MaxValue)
			return int.MaxValue;
		else
			return (int)Value;
	}

	/// <summary>
	/// Only a CheckedLong or a boxed long can match, so a boxed int 5 is unequal to a CheckedLong
	/// holding 5.
	/// </summary>
	public override bool Equals (object obj)
	{
		if (obj is CheckedLong)
			return Value == ((CheckedLong)obj).Value;
		if (obj is long)
			return Value == (long)obj;
		return false;
	}

	/// <summary>
	/// Keeps the low 32 bits, so equal values hash equally, but 1 and 4294967297 both hash to 1.
	/// </summary>
	public override int GetHashCode ()
	{
		return (int)Value;
	}

	public override string ToString ()
	{
		return Value.ToString ();
	}
	public string ToString (string format)
	{
		return Value.ToString (format);
	}

	#region operator methods
	/// <summary>
	/// Unary + and - return a plain long rather than a CheckedLong and use ordinary negation, so
	/// they do not clamp.
	/// </summary>
	public static long operator +(CheckedLong a)
	{
		return a.Value;
	}

	public static long operator -(CheckedLong a)
	{
		return -a.Value;
	}
	#endregion

	#region This,Value unary
	/// <summary>
	/// long.MaxValue + 1 throws inside checked, and the catch keeps the result at long.MaxValue.
	/// </summary>
	public static CheckedLong operator ++(CheckedLong a)
	{
		long n = 0;
		try{
			n = checked(a.Value + 1);
		}
		catch{
			n = long.MaxValue;
		}
		return new CheckedLong(n);
	}
	/// <summary>
	/// Likewise, long.MinValue - 1 stays at long.MinValue.
	/// </summary>
	public static CheckedLong operator --(CheckedLong a)
	{
		long n = 0;
		try{
			n = checked(a.Value - 1);
		}
		catch{
			n = long.MinValue;
		}
		return new CheckedLong(n);
	}
	#endregion

	#region This + This
	/// <summary>
	/// Addition overflows only when both operands share a sign, so testing for both positive is
	/// enough. long.MaxValue + 1 gives long.MaxValue, and long.MinValue + (-1) gives long.MinValue.
	/// </summary>
	public static CheckedLong operator+(CheckedLong a,CheckedLong b)
	{
		try
		{
			return new CheckedLong(checked(a.Value + b.Value));
		}catch{
			if(a.Value > 0 && b.Value > 0)
				return new CheckedLong(long.MaxValue);
			else
				return new CheckedLong(long.MinValue);
		}
	}
	#endregion
	#region This + Arg
	public static CheckedLong operator+(CheckedLong a, long b)
	{
		return a + new CheckedLong (b);
	}
	public static CheckedLong operator+(long a, CheckedLong b)
	{
		return new CheckedLong (a) + b;
	}
	#endregion
	#region This - Value

	/// <summary>
	/// Subtraction overflows only with opposite signs. long.MinValue - 1 clamps to long.MinValue,
	/// while 0 - long.MinValue takes the else branch and clamps to long.MaxValue.
	/// </summary>
	public static CheckedLong operator-(CheckedLong a,CheckedLong b)
	{
		try
		{
			return new CheckedLong(checked(a.Value - b.Value));
		}catch{
			if(a.Value < 0 && b.Value > 0)
				return new CheckedLong(long.MinValue);
			else
				return new CheckedLong(long.MaxValue);
		}
	}
	#endregion
	#region This - Arg
	public static CheckedLong operator-(CheckedLong a, long b)
	{
		return a - new CheckedLong (b);
	}
	public static CheckedLong operator-(long a, CheckedLong b)
	{
		return new CheckedLong (a) - b;
	}
	#endregion

	#region This * This
	/// <summary>
	/// Same signs clamp up and mixed signs clamp down: long.MinValue * -1 gives long.MaxValue, and
	/// 4611686018427387904 * -4 gives long.MinValue.
	/// </summary>
	public static CheckedLong operator*(CheckedLong a,CheckedLong b)
	{
		try
		{
			return new CheckedLong(checked(a.Value * b.Value));
		}catch{
			if((a.Value > 0 && b.Value > 0) || (a.Value < 0 && b.Value < 0))
				return new CheckedLong(long.MaxValue);
			else
				return new CheckedLong(long.MinValue);
		}
	}
	/// <summary>
	/// The product is computed in float, so it carries float precision (16777217 * 1f gives
	/// 16777216). The checked cast to long is what throws when the result lies outside the long
	/// range.
	/// </summary>
	public static CheckedLong operator*(CheckedLong a,float b)
	{
		try
		{
			return new CheckedLong(checked((long)(a.Value * b)));
		}catch{
			if((a.Value > 0 && b > 0) || (a.Value < 0 && b < 0))
				return new CheckedLong(long.MaxValue);
			else
				return new CheckedLong(long.MinValue);
		}
	}
	#endregion
	#region This * Arg
	public static CheckedLong operator*(CheckedLong a, long b)
	{
		return a * new CheckedLong (b);
	}
	public static CheckedLong operator*(long a, CheckedLong b)
	{
		return new CheckedLong (a) * b;
	}
	#endregion
	#region This / This

	/// <summary>
	/// Unlike +, - and *, there is no catch here, so a zero divisor throws DivideByZeroException.
	/// Quotients truncate toward zero, so -7 / 2 is -3.
	/// </summary>
	public static CheckedLong operator/(CheckedLong a,CheckedLong b)
	{
		return new CheckedLong(a.Value / b.Value);
	}
	#endregion
	#region This / Arg
	public static CheckedLong operator/(CheckedLong a, long b)
	{
		return a / new CheckedLong (b);
	}
	public static CheckedLong operator/(long a, CheckedLong b)
	{
		return new CheckedLong (a) / b;
	}
	#endregion
	#region This % This

	/// <summary>
	/// The remainder takes the sign of the dividend: -7 % 3 is -1, and 7 % -3 is 1.
	/// </summary>
	public static CheckedLong operator%(CheckedLong a,CheckedLong b)
	{
		return new CheckedLong(a.Value % b.Value);
	}
	#endregion
	#region This % Arg
	public static CheckedLong operator%(CheckedLong a, long b)
	{
		return a % new CheckedLong (b);
	}
	public static CheckedLong operator%(long a, CheckedLong b)
	{
		return new CheckedLong (a) % b;
	}
	#endregion

	#region This & This
	public static CheckedLong operator&(CheckedLong a,CheckedLong b)
	{
		return new CheckedLong(a.Value & b.Value);
	}
	#endregion
	#region This & Arg
	public static CheckedLong operator&(CheckedLong a, long b)
	{
		return a & new CheckedLong (b);
	}
	public static CheckedLong operator&(long a, CheckedLong b)
	{
		return new CheckedLong (a) & b;
	}
	#endregion
	#region This | This
	public static CheckedLong operator|(CheckedLong a,CheckedLong b)
	{
		return new CheckedLong(a.Value | b.Value);
	}
	#endregion
	#region This | Arg
	public static CheckedLong operator|(CheckedLong a, long b)
	{
		return a | new CheckedLong (b);
	}
	public static CheckedLong operator|(long a, CheckedLong b)
	{
		return new CheckedLong (a) | b;
	}
	#endregion

	#region This ^ This
	public static CheckedLong operator^(CheckedLong a,CheckedLong b)
	{
		return new CheckedLong(a.Value ^ b.Value);
	}
	#endregion
	#region This ^ Arg
	public static CheckedLong operator^(CheckedLong a, long b)
	{
		return a ^ new CheckedLong (b);
	}
	public static CheckedLong operator^(long a, CheckedLong b)
	{
		return new CheckedLong (a) ^ b;
	}
	#endregion

	#region This == This
	public static bool operator ==(CheckedLong a,CheckedLong b)
	{
		return a.Value == b.Value;
	}

	public static bool operator ==(CheckedLong a,long b)
	{
		return a.Value == b;
	}
	public static bool operator ==(long a,CheckedLong b)
	{
		return a == b.Value;
	}
	#endregion
	#region This != This
	public static bool operator !=(CheckedLong a,CheckedLong b)
	{
		return !(a.Value == b.Value);
	}

	public static bool operator !=(CheckedLong a,long b)
	{
		return !(a.Value == b);
	}
	public static bool operator !=(long a,CheckedLong b)
	{
		return !(a == b.Value);
	}
	#endregion
	#region This <> This
	public static bool operator <(CheckedLong a,CheckedLong b)
	{
		return a.Value < b.Value;
	}

	public static bool operator <(CheckedLong a,long b)
	{
		return a.Value < b;
	}
	public static bool operator <(long a,CheckedLong b)
	{
		return a < b.Value;
	}
	public static bool operator >(CheckedLong a,CheckedLong b)
	{
		return a.Value > b.Value;
	}

	public static bool operator >(CheckedLong a,long b)
	{
		return a.Value > b;
	}
	public static bool operator >(long a,CheckedLong b)
	{
		return a > b.Value;
	}

	public static bool operator <=(CheckedLong a,CheckedLong b)
	{
		return a.Value <= b.Value;
	}

	public static bool operator <=(CheckedLong a,long b)
	{
		return a.Value <= b;
	}
	public static bool operator <=(long a,CheckedLong b)
	{
		return a <= b.Value;
	}
	public static bool operator >=(CheckedLong a,CheckedLong b)
	{
		return a.Value >= b.Value;
	}

	public static bool operator >=(CheckedLong a,long b)
	{
		return a.Value >= b;
	}
	public static bool operator >=(long a,CheckedLong b)
	{
		return a >= b.Value;
	}
	#endregion

	#region implicit operator
	public static implicit operator CheckedLong(long a)
	{
		return new CheckedLong(a);
	}

	/// <summary>
	/// Because this conversion is implicit, a CheckedLong can drop into plain long arithmetic,
	/// where later overflow is no longer clamped.
	/// </summary>
	public static implicit operator long(CheckedLong a)
	{
		return a.Value;
	}

	#endregion
}
