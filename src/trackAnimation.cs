using UnityEngine;
using System.Collections;

[System.Serializable]
public class trackAnimation : MonoBehaviour
{
    // Set per wave by sceneControllerScript from the enemy's animToSpeedRatio * moveSpeed, so
    // the walk animation keeps pace with the movement.
    public static float animationSpeed = 1.0f;

    public virtual void Update()
    {
        foreach (AnimationState state in animation)
        {
            state.speed = animationSpeed;
        }
    }
}
