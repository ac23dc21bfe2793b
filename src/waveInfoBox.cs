/*
 * On Start, sends this wave's enemy fields and the shared static HP and credit strings to
 * typewriterText.tt for display.
 */
using UnityEngine;

[System.Serializable]
public class waveInfoBox : MonoBehaviour
{
	public static string enemyHP;
	public static string enemyCredit;
	public string enemyName;
	public string enemySpeed;
	public string description;

	public virtual void Start()
	{
		typewriterText.tt.DisplayWaveInfo(enemyName, enemyHP, enemyCredit, enemySpeed, description);
	}
}
