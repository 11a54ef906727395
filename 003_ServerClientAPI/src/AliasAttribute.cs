/*
 * Marks an enum field with an alias string that GetAlias reads back through reflection.
 */
using System;

/// <summary>
/// ユーザー定義の別名を定義するためのAttribute
/// </summary>
[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
public class AliasAttribute : Attribute
{
	public AliasAttribute(string alias)
	{
		this.alias = alias;
	}

	public string alias { get; private set; }
}
