using UnityEngine;
using System;

public delegate void Callback();								//Call back with no arguments
public delegate void Callback<T>(T arg1);						//Call back with 1 argument
public delegate void Callback<T, U>(T arg1, U arg2);			//Call back with two arguments
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);	//Call back with three arguments
/// <summary>
/// Parameters t, b, c, d as in the usual easing signature, returning the eased value.
/// </summary>
public delegate double EaseDelegate(double t, double b, double c, double d); // For converting EBG easings to Unity Animation easings

// json stuff
[Serializable()]
public class iv2Array{
	public Exts.intVector2[] array;
}
