/*
 * Ring buffer of fixed length. Enqueue overwrites slots in turn and wraps its write index to 0.
 * GetAtIndex reads modulo length, so index 6 in a length-4 queue reads slot 2.
 */
using UnityEngine;
using System;


public class FixedSizeQueue<T>
{
	private int index;
	private T[] array;
	private int length;

	public FixedSizeQueue(int givenLength)
	{
		length = givenLength;
		array = new T[givenLength];
		index = 0;
	}

	public int Length
	{
		get
		{
			return length;
		}
	}

	public void Enqueue(T obj)
	{
		array[index] = obj;
		index++;
		if (index >= length)
			index -= length;
	}
	
	public T GetAtIndex(int givenIndex)
	{
		return array[givenIndex % length];
	}

	public T[] GetArray()
	{
		return array;
	}

	public void Clear()
	{
		Array.Clear(array, 0, length);
	}
}
