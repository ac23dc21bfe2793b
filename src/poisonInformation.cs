/*
 * Serializable data holder for a poison state: flag, damage, timing values and a material.
 */
using System;
using System.Runtime.CompilerServices;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class poisonInformation
{
	public bool poisoned;

	public int damage;

	public float timer;

	public float poisonTime;

	public float interval;

	public Material poisonMat;
}
