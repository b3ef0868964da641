/*
 * Holds a nested generic delegate type that takes one argument and returns nothing.
 */
using UnityEngine;

public class CallBack  {
	public delegate void Function<T>(T arg1);
} 
