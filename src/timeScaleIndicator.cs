/*
 * Every frame writes enemyListScript.aliveEnemyCount to the indicator label, after the text "num
 * enemies".
 */
using System;
using Boo.Lang.Runtime;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class timeScaleIndicator : MonoBehaviour
{
    public GUIText indicator;
    
    public  void Update()
    {
        indicator.text = ("num enemies = " + enemyListScript.aliveEnemyCount.ToString());
    }
    public virtual void Main()
    {
    }
}
