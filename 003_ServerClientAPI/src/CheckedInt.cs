/*
 * Wraps an int so that +, - and * between two values, and ++ and --, stop at int.MinValue or
 * int.MaxValue instead of wrapping on overflow. Each of these tries checked arithmetic and, when
 * it throws, picks the bound from the operands' signs. Division, remainder and the bitwise
 * operators apply the plain int operation. Implicit conversions both ways let int and CheckedInt
 * mix. Equality, ordering and hashing all go through Value.
 */
using System;

[Serializable]
public struct CheckedInt : IComparable {
	/// <summary>
	/// The only state, public and writable; two copies are equal whenever their Values match.
	/// </summary>
	public int Value;

	public static int MaxValue { get { return int.MaxValue; } }
	public static int MinValue { get { return int.MinValue; } }

	public CheckedInt(int value) {
		Value = value;
	}

	// Contract
#region == Contract ==
	public int CompareTo(object other) {
		// Another CheckedInt compares by its Value; anything else goes to int.CompareTo(object),
		// which ranks null as smaller and throws ArgumentException for a type other than int.
		if (other is CheckedInt) {
			return Value.CompareTo(((CheckedInt)other).Value);
		}
		return Value.CompareTo(other);
	}

	public TypeCode GetTypeCode() {
		return Convert.GetTypeCode(Value);
	}
	
	public override bool Equals(object obj) {
		// A boxed int with the same value is also equal; null and other types are not.
		if (obj is CheckedInt) {
			return Value == ((CheckedInt)obj).Value;
		}
		return obj is int && Value == (int)obj;
	}
	
	/// <summary>
	/// Returning Value matches Int32's own hash, so a CheckedInt and an equal boxed int hash alike.
	/// </summary>
	public override int GetHashCode() { 
		return Value;
	}
	
	public override string ToString() {
		return Value.ToString();
	}
	
	public string ToString(string format) {
		return Value.ToString(format);
	}
#endregion

	// Unary Operator
#region == Unary Operator ==
	public static int operator +(CheckedInt a) {
		return a.Value;
	}

	/// <summary>
	/// Returns a plain int, so the result no longer saturates.
	/// </summary>
	public static int operator -(CheckedInt a) {
		return -a.Value;
	}

	public static CheckedInt operator ++(CheckedInt a) {
		int tmp = 0;
		try {
			// At int.MaxValue the checked add throws and the result stays at int.MaxValue instead
			// of becoming int.MinValue.
			tmp = checked(a.Value + 1);
		} catch {
			tmp = int.MaxValue;
		}
		return new CheckedInt(tmp);
	}          

	public static CheckedInt operator --(CheckedInt a) {
		int tmp = 0;
		try {
			tmp = checked(a.Value - 1);
		} catch {
			tmp = int.MinValue;
		}
		return new CheckedInt(tmp);
	}          
#endregion

	// Binary Operator
#region == Binary Operator ==
	public static CheckedInt operator +(CheckedInt a, CheckedInt b) {
		// Only operands of the same sign can overflow. int.MaxValue + 1 throws with both positive
		// and gives int.MaxValue; -2000000000 + -2000000000 throws and gives int.MinValue.
		try {
			return new CheckedInt(checked(a.Value + b.Value));
		} catch {
			// オーバーフローしている場合
			// a と b が共にプラスかマイナスの場合だけこの処理はありえる
			// それ以外は常にオーバーフローorオーバーフローしない
			// この二つしか可能性がないので分岐はしない
			// checked文を使わず、 if(a.Value >  (int.MaxValue - b.Value)) { の計算では
			// 事前にオーバーフローしてしまうので、if文が常に真になる
			// よって処理は例外任せになる
			if(a.Value > 0 && b.Value > 0) {
				return new CheckedInt(int.MaxValue);
			} else {
				return new CheckedInt(int.MinValue);
			}
		}
	}
	/// <summary>
	/// The mixed overloads wrap the int and reuse the CheckedInt operator, so they saturate the
	/// same way.
	/// </summary>
	public static CheckedInt operator +(CheckedInt a, int b) {
		return a + new CheckedInt (b);
	}
	public static CheckedInt operator +(int a, CheckedInt b) {
		return new CheckedInt (a) + b;
	}

	public static CheckedInt operator -(CheckedInt a, CheckedInt b) {
		// Overflow needs differing signs. A negative minus a positive falls below int.MinValue;
		// any other overflow, such as 0 - int.MinValue, goes above int.MaxValue.
		try {
			return new CheckedInt(checked(a.Value - b.Value));
		} catch {
			// オーバーフローしている場合
			// 110 - (-110) や (-109) - 110 のように
			// マイナス値からプラスを引いてしまうと小さい値に行くため
			// オーバーフローになる可能性がある
			// その他は大きい値に行くため、オーバーフローになる可能性はない
			if(a.Value < 0 && b.Value > 0) {
				return new CheckedInt(int.MinValue);
			} else {
				return new CheckedInt(int.MaxValue);
			}
		}
	}
	public static CheckedInt operator -(CheckedInt a, int b) {
		return a - new CheckedInt (b);
	}
	public static CheckedInt operator -(int a, CheckedInt b) {
		return new CheckedInt(a) - b;
	}

	public static CheckedInt operator *(CheckedInt a, CheckedInt b) {
		// Operands of the same sign overflow upward: 65536 * 65536 gives int.MaxValue. Mixed signs
		// overflow downward: 65536 * -65536 gives int.MinValue.
		try {
			return new CheckedInt(checked(a.Value * b.Value));
		} catch {
			// オーバーフローしている場合
			// プラスかマイナス同士であれば どちらも常に増加する方向になるため、オーバーフローになる可能性がある
			// また、二つの数が片方がプラスでもう片方がマイナスになる場合、必ずマイナスになるため、オーバーフローになる可能性はない
			if((a.Value > 0 && b.Value > 0) || (a.Value < 0 && b.Value < 0)) {
				return new CheckedInt(int.MaxValue);
			} else {
				return new CheckedInt(int.MinValue);
			}
		}
	}
	public static CheckedInt operator *(CheckedInt a, int b) {
		return a * new CheckedInt (b);
	}
	public static CheckedInt operator *(int a, CheckedInt b) {
		return new CheckedInt (a) * b;
	}

	public static CheckedInt operator /(CheckedInt a, CheckedInt b) {
		// Plain int division; a zero divisor throws DivideByZeroException, which is not caught
		// here.
		return new CheckedInt(a.Value / b.Value);
	}
	public static CheckedInt operator /(CheckedInt a, int b) {
		return a / new CheckedInt (b);
	}
	public static CheckedInt operator /(int a, CheckedInt b) {
		return new CheckedInt (a) / b;
	}

	public static CheckedInt operator %(CheckedInt a, CheckedInt b) {
		// Plain int remainder; a zero divisor throws as in division.
		return new CheckedInt(a.Value % b.Value);
	}
	public static CheckedInt operator %(CheckedInt a, int b) {
		return a % new CheckedInt (b);
	}
	public static CheckedInt operator %(int a, CheckedInt b) {
		return new CheckedInt (a) % b;
	}

	public static CheckedInt operator &(CheckedInt a, CheckedInt b) {
		// Bitwise results always fit in an int, so no overflow handling is needed.
		return new CheckedInt(a.Value & b.Value);
	}          
	public static CheckedInt operator &(CheckedInt a, int b) {
		return a & new CheckedInt (b);
	}
	public static CheckedInt operator &(int a, CheckedInt b) {
		return new CheckedInt (a) & b;
	}

	public static CheckedInt operator |(CheckedInt a, CheckedInt b) {
		return new CheckedInt(a.Value | b.Value);
	}          
	public static CheckedInt operator |(CheckedInt a, int b) {
		return a | new CheckedInt (b);
	}
	public static CheckedInt operator |(int a, CheckedInt b) {
		return new CheckedInt (a) | b;
	}

	public static CheckedInt operator ^(CheckedInt a, CheckedInt b) {
		return new CheckedInt(a.Value ^ b.Value);
	}          
	public static CheckedInt operator ^(CheckedInt a, int b) {
		return a ^ new CheckedInt (b);
	}
	public static CheckedInt operator ^(int a, CheckedInt b) {
		return new CheckedInt (a) ^ b;
	}
#endregion

#region == Comparison Operator ==
	public static bool operator ==(CheckedInt a, CheckedInt b) {
		return a.Value == b.Value;
	}
	public static bool operator ==(CheckedInt a, int b) {
		return a.Value == b;
	}
	public static bool operator ==(int a, CheckedInt b) {
		return a == b.Value;
	}

	public static bool operator !=(CheckedInt a, CheckedInt b) {
		return !(a.Value == b.Value);
	}          
	public static bool operator !=(CheckedInt a, int b) {
		return !(a.Value == b);
	}
	public static bool operator !=(int a, CheckedInt b) {
		return !(a == b.Value);
	}

	public static bool operator <(CheckedInt a, CheckedInt b) {
		return a.Value < b.Value;
	}          
	public static bool operator <(CheckedInt a, int b) {
		return a.Value < b;
	}
	public static bool operator <(int a, CheckedInt b) {
		return a < b.Value;
	}

	public static bool operator >(CheckedInt a, CheckedInt b) {
		return a.Value > b.Value;
	}          
	public static bool operator >(CheckedInt a, int b) {
		return a.Value > b;
	}
	public static bool operator >(int a, CheckedInt b) {
		return a > b.Value;
	}		

	public static bool operator <=(CheckedInt a, CheckedInt b) {
		return a.Value <= b.Value;
	}          
	public static bool operator <=(CheckedInt a, int b) {
		return a.Value <= b;
	}
	public static bool operator <=(int a, CheckedInt b) {
		return a <= b.Value;
	}

	public static bool operator >=(CheckedInt a, CheckedInt b) {
		return a.Value >= b.Value;
	}          
	public static bool operator >=(CheckedInt a, int b) {
		return a.Value >= b;
	}
	public static bool operator >=(int a, CheckedInt b) {
		return a >= b.Value;
	}
#endregion

#region == Implicit Conversion Operator ==
	/// <summary>
	/// Lets int values and literals be passed wherever a CheckedInt is expected.
	/// </summary>
	public static implicit operator CheckedInt(int a) {
		return new CheckedInt(a);
	}
#endregion

#region == Implicit Conversion Operator ==
	public static implicit operator int(CheckedInt a) {
		return a.Value;
	}
#endregion

}
