/*
 * Copies each readable public instance property of data into a new dictionary keyed by property
 * name; data must be non-null, because its runtime type is read.
 */
using System.Collections.Generic;
using System.Reflection;

public static class ObjectHelper
{
	public static IDictionary<string, object> ObjectToDictionary(object data)
	{
		BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public;
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		foreach (PropertyInfo propertyInfo in data.GetType().GetProperties(bindingFlags))
		{
			if (propertyInfo.CanRead)
			{
				dictionary.Add(propertyInfo.Name, propertyInfo.GetValue(data, null));
			}
		}
		return dictionary;
	}
}
