/*
 * Serializable data holder for a freeze state: one flag plus five float timing and fraction
 * values.
 */
using System;
using System.Runtime.CompilerServices;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class freezeInformation
{
	public bool frozen;

	public float frac;

	public float inTime;

	public float outTime;

	public float timer;

	public float freezeT;
}
