/*
 * Logs string.Compare of strA and strB once at start, first case-sensitive and then ignoring case;
 * the sign of each result gives the order.
 */
using System;
using Boo.Lang.Runtime;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class stringCompare : MonoBehaviour
{
    public string strA;
    
    public string strB;
    
    public  void Start()
    {
        Debug.Log((((("Case sensitive = " + string.Compare(strA, strB)) + ", Case insensitive = ") + string.Compare(strA, strB, true))));
    }
    public virtual void Main()
    {
    }
}
