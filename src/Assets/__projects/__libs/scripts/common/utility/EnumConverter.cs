/*
 * Casts a value to enum T, throwing ArgumentException when T defines no matching member.
 */
using System;

//====
public static class EnumConverter
{
	public static T ToEnum<T>(object value) where T : struct
	{
		if(Enum.IsDefined(typeof(T), value))
		{
			return (T)value;
		}
		throw new ArgumentException();
	}
}
