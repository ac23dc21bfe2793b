/*
 * On start, passes its three text lines to the shared typewriter display and, when defaultGraphic
 * is set, shows the general logo.
 */
using System;
using UnityEngine;

[Serializable]
public class generalBox : MonoBehaviour
{
	public string description;

	public string line2;

	public string line3;

	public bool defaultGraphic = true;

	public virtual void Start()
	{
		typewriterText.tt.DisplayGeneralInfo(description, line2, line3);
		if (defaultGraphic)
		{
			typewriterText.tt.UpdateGeneralLogo(true);
		}
	}

	public virtual void OnDisable()
	{
		// Clears the logo only in the case where Start showed it.
		if (defaultGraphic)
		{
			typewriterText.tt.UpdateGeneralLogo(false);
		}
	}
}
