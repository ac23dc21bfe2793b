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
		GUIText component = GetComponent<GUIText>();
		component.text = string.Empty;
		int @int = PlayerPrefs.GetInt(mazeInfo.mazeName, 0);
		// A saved value of 0 means the maze was never played, so the label stays hidden.
		component.enabled = @int != 0;
		if (component.enabled)
		{
			int length = mazeInfo.waveList.Length;
			// A saved value one past the wave count means every wave was cleared; with 10 waves,
			// 11 shows "(10/10)".
			mazeComplete[mazeNumber] = @int == length + 1;
			if (mazeComplete[mazeNumber])
			{
				component.text += "(" + length + "/" + length + ")";
			}
			else
			{
				component.text += @int + "/" + length;
			}
		}
		// The best score in Unlimited mode is added after a comma, or shown by itself if there is
		// no wave progress.
		@int = PlayerPrefs.GetInt(mazeInfo.mazeName + "Unlimited", 0);
		if (@int != 0)
		{
			if (component.enabled)
			{
				component.text += ", ";
			}
			component.enabled = true;
			component.text += @int;
		}
	}
}
