/*
 * Holds class-typed values of any type under string keys. GetValue casts with as, so a wrong type
 * gives null, while a missing key throws.
 */
using UnityEngine;
using System.Collections.Generic;

public class GenericDictionary
{
	Dictionary<string, object> _dict = new Dictionary<string, object>();
	public GenericDictionary()
	{
	}
	public void Add<T>(string key, T value) where T : class
	{
		_dict.Add(key, value);
	}
	public T GetValue<T>(string key) where T : class
	{
		return _dict[key] as T;
	}
	public bool ContainsKey(string key)
	{
		return _dict.ContainsKey(key);
	}
}
