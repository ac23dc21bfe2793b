/*
 * Fills this object's label with saved wave progress for its maze and an optional unlimited-mode
 * score. It also records completion per maze in a static array, so mazeNumber must stay below 6.
 */
using System;
using UnityEngine;

[Serializable]
public class highScoreScript : MonoBehaviour
{
	public mazeInfoScript mazeInfo;

	public int mazeNumber;

	public static bool[] mazeComplete = new bool[6];

	public virtual void OnEnable()
	{
		GUIText label = GetComponent<GUIText>();
		label.text = string.Empty;
		int saved = PlayerPrefs.GetInt(mazeInfo.mazeName, 0);
		label.enabled = saved != 0;
		if (label.enabled)
		{
			int length = mazeInfo.waveList.Length;
			// A stored value of length + 1 marks completion: with 5 waves, 6 shows "(5/5)" while 3
			// shows "3/5".
			mazeComplete[mazeNumber] = saved == length + 1;
			if (mazeComplete[mazeNumber])
			{
				label.text += "(" + length + "/" + length + ")";
			}
			else
			{
				label.text += saved + "/" + length;
			}
		}
		saved = PlayerPrefs.GetInt(mazeInfo.mazeName + "Unlimited", 0);
		if (saved != 0)
		{
			// The comma is added only when the progress part was shown; otherwise the score stands
			// alone.
			if (label.enabled)
			{
				label.text += ", ";
			}
			label.enabled = true;
			label.text += saved;
		}
	}
}
