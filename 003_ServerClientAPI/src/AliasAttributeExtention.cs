/*
 * Returns the alias given by an AliasAttribute on an enum value's field, or the plain name when
 * none is present. It finds the field through the name ToString gives.
 */
using System;
using System.Reflection;

public static class AliasAttributeExtention
{
	public static string GetAlias(this Enum value)
	{
		FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
		AliasAttribute[] attribute = (AliasAttribute[])fieldInfo.GetCustomAttributes(typeof(AliasAttribute), false);

		return 0 < attribute.Length ? attribute[0].alias : value.ToString();
	}
}
