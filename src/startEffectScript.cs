using UnityEngine;
using System.Collections;

// A glow texture laid over a button (START, PLAY, view, speed, or the maze being unshared) that
// pulses while the button wants attention.
[System.Serializable]
public class startEffectScript : MonoBehaviour
{
    public float minAlpha = 0.1f;
    public float maxAlpha = 0.5f;
    public float pulseRate = 1.0f;

    private float timer;

    public virtual void Activate(bool state)
    {
        guiTexture.enabled = state;
        // Update only pulses while the effect is showing.
        enabled = state;
        timer = 0;
        SetAlpha();
    }

    public virtual void Update()
    {
        // Real time, so the PLAY effect keeps pulsing while the game is paused.
        timer += gameControllerScript.realTimeDelta;
        SetAlpha();
    }

    public virtual void SetAlpha()
    {
        Color color = guiTexture.color;
        color.a = Mathf.Lerp(minAlpha, maxAlpha, RenteRa.EasyEase(Mathf.PingPong(pulseRate * timer, 1)));
        guiTexture.color = color;
    }
}
