/*
 * Holds one wave's data: the bastoids list, difficulty and credit factors, boss settings and a
 * display box, with no behavior of its own.
 */
using UnityEngine;

[System.Serializable]
public class waveScript : MonoBehaviour {
	public GameObject[] bastoids;
	public float difficulty = 1;
	public bool bossWave;
	public float bossExplosionDelay = 3;
	public GameObject displayBox;
	public float creditFactor = 1;

}
