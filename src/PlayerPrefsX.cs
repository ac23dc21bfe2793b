/*
 * Stores booleans in PlayerPrefs as the integers 1 and 0.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class PlayerPrefsX : MonoBehaviour
{
	public static void SetBoolean(string theName, bool theValue)
	{ 
		PlayerPrefs.SetInt(theName, (!theValue) ? 0 : 1);
	}

	public static bool GetBoolean(string theName)  
	{ 
		// Only a stored 1 reads as true. A missing key reads as 0, so it gives false.
		return (PlayerPrefs.GetInt(theName) != 1) ? false : true;
	}

	public static bool GetBoolean(string theName, bool defaultValue)  
	{ 
		// HasKey is checked first, so the caller's default is returned only for a key that was
		// never written.
		return (!PlayerPrefs.HasKey(theName)) ? defaultValue : GetBoolean(theName);
	}

	public virtual void Main()
	{
	}
}
