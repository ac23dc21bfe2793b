/*
 * Flashes circle materials through _TintColor: the tint stored by GetBaseProperty is blended
 * toward the shared flash color by t, alpha included.
 */
using UnityEngine;

[System.Serializable]
public class elementalCircleBehavior : circleBastoidBehavior{
public override void GetBaseProperty (Material mat) {
if (mat.HasProperty ("_TintColor")) {
renBaseColor = mat.GetColor ("_TintColor");}
}
public override void SetBaseProperty (Material mat,float t) {
Color c = Color.Lerp(renBaseColor,sparkBastoidBehavior.flashColor,t);
mat.SetColor("_TintColor",c);
}
private Color renBaseColor;

public virtual void Main () {}
}
