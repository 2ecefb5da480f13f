/*
 * One named inspector value that holds an int, a float, a string and a bool side by side;
 * BaseBehavior indexes entries by name, and callers choose a field through its getter.
 */
using UnityEngine;
using System;

[Serializable]
public class BJNumPair
{

	public string name;
	public int intField;
	public float floatField;
	public string strField;
	public bool boolField;

	public BJNumPair() {}
	public int GetInt()
	{
	    return intField;
	}
	
	public float GetFloat()
	{
	    return floatField;
	}
	
	public string GetString()
	{
	    return strField;
	}
	
	public bool GetBool()
	{
	    return boolField;
	}

}
