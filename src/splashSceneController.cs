using UnityEngine;
using System.Collections;

[System.Serializable]
public class splashSceneController : MonoBehaviour
{
    // Seconds the splash stays up; gameControllerScript also waits on it before quitting.
    public static float displayTime = 3.0f;
    // Set by gameControllerScript.LoadSplashScene: true for the trial's intro splash, which goes
    // on to a new game; false for the quit splash, where gameControllerScript quits.
    public static bool loadScene;

    public IEnumerator Start()
    {
        // Lets the level load fade finish
        LevelLoadFade.FinishedLoading(true);

        yield return new WaitForSeconds(displayTime);

        if (loadScene && gameControllerScript.gc) gameControllerScript.gc.NewGame();
    }
}
