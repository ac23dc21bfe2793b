/*
 * Holds the chosen currency symbol, cycling through nine indices stored under the "Currency"
 * preference. The static instance and symbol let other code reach it, and every symbol change
 * immediately rewrites the credit and guide texts.
 */
using System;
using UnityEngine;

[Serializable]
public class currencyScript : MonoBehaviour
{
	public static int numCurrencies = 9;

	public GUIText currencyText;

	public GUIText guideCurrency;

	public static currencyScript cs;

	public static string currSymbol;

	private int currIndex;

	public virtual void Awake()
	{
		cs = this;
	}

	public virtual void Start()
	{
		currIndex = PlayerPrefs.GetInt("Currency", 0);
		CharacterReturn(currIndex);
	}

	public virtual void NextCurrencySymbol()
	{
		currIndex++;
		// Wraps around, so index 8 becomes 9 % 9 = 0.
		currIndex %= numCurrencies;
		CharacterReturn(currIndex);
		sceneControllerScript.displayBoxIndex = -3;
		PlayerPrefs.SetInt("Currency", currIndex);
	}

	public virtual void CharacterReturn(int n)
	{
		// Any index outside 0 to 8, such as an out-of-range stored value, yields "?".
		if (n == 0)
		{
			currSymbol = "$";
		}
		else if (n == 1)
		{
			currSymbol = "˘";
		}
		else if (n == 2)
		{
			currSymbol = "ã";
		}
		else if (n == 3)
		{
			currSymbol = "~";
		}
		else if (n == 4)
		{
			currSymbol = "å";
		}
		else if (n == 5)
		{
			currSymbol = "ç";
		}
		else if (n == 6)
		{
			currSymbol = "√";
		}
		else if (n == 7)
		{
			currSymbol = "|";
		}
		else if (n == 8)
		{
			currSymbol = "{";
		}
		else
		{
			currSymbol = "?";
		}
		UpdateCreditIndicator();
	}

	public virtual void UpdateCreditIndicator()
	{
		// For example, symbol "$" and a displayCredit of 250 give "$250".
		currencyText.text = currSymbol + sceneControllerScript.displayCredit;
		guideCurrency.text = currSymbol;
	}
}
