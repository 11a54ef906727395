// Stands in for the CodeStage Anti-Cheat Toolkit's obscured types: each holds its value plainly
// and converts and computes as the plain type does.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt
	{
		int value;
		public static implicit operator ObscuredInt(int value) { return new ObscuredInt { value = value }; }
		public static implicit operator int(ObscuredInt obscured) { return obscured.value; }
		public override string ToString() { return value.ToString(); }
		public override bool Equals(object obj) { return obj is ObscuredInt other && other.value == value; }
		public override int GetHashCode() { return value.GetHashCode(); }
	}

	[Serializable]
	public struct ObscuredLong
	{
		long value;
		public static implicit operator ObscuredLong(long value) { return new ObscuredLong { value = value }; }
		public static implicit operator long(ObscuredLong obscured) { return obscured.value; }
		public override string ToString() { return value.ToString(); }
		public override bool Equals(object obj) { return obj is ObscuredLong other && other.value == value; }
		public override int GetHashCode() { return value.GetHashCode(); }
	}

	[Serializable]
	public struct ObscuredFloat
	{
		float value;
		public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat { value = value }; }
		public static implicit operator float(ObscuredFloat obscured) { return obscured.value; }
		public override string ToString() { return value.ToString(); }
		public string ToString(string format) { return value.ToString(format); }
		public override bool Equals(object obj) { return obj is ObscuredFloat other && other.value.Equals(value); }
		public override int GetHashCode() { return value.GetHashCode(); }
	}

	[Serializable]
	public struct ObscuredDouble
	{
		double value;
		public static implicit operator ObscuredDouble(double value) { return new ObscuredDouble { value = value }; }
		public static implicit operator double(ObscuredDouble obscured) { return obscured.value; }
		public override string ToString() { return value.ToString(); }
		public override bool Equals(object obj) { return obj is ObscuredDouble other && other.value.Equals(value); }
		public override int GetHashCode() { return value.GetHashCode(); }
	}

	[Serializable]
	public struct ObscuredBool
	{
		bool value;
		public static implicit operator ObscuredBool(bool value) { return new ObscuredBool { value = value }; }
		public static implicit operator bool(ObscuredBool obscured) { return obscured.value; }
		public override string ToString() { return value.ToString(); }
		public override bool Equals(object obj) { return obj is ObscuredBool other && other.value == value; }
		public override int GetHashCode() { return value.GetHashCode(); }
	}
}
