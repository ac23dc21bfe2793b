/*
 * Every frame shows on outText the int that stringHelper.TryParseInt returns for inString.
 */
using System;
using Boo.Lang.Runtime;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class stringHelperTest : MonoBehaviour
{
    public GUIText outText;
    
    public string inString;
    
    public  void Update()
    {
        int outInt = stringHelper.TryParseInt(inString);
        outText.text = outInt.ToString();
    }
    public virtual void Main()
    {
    }
}
