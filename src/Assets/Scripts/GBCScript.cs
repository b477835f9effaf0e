/*
 * Offers an empty DisplayMemory hook and GBC, which forces a garbage collection.
 */
using UnityEngine;

public class GBCScript
{
	public static void DisplayMemory(string s)
	{
	}
	public static void GBC()
	{
        System.GC.Collect();
	}

}
