/*
 * Flashes UFO materials through _TintColor by blending the stored tint toward the shared flash
 * color; SetTransparency keeps the color and sets alpha to half of t.
 */
using UnityEngine;

[System.Serializable]
public class elementalUFOBehavior : ufoBastoidBehavior {
public override void GetBaseProperty (Material mat) {
if (mat.HasProperty ("_TintColor")) {
renBaseColor = mat.GetColor ("_TintColor");}
}
public override void SetBaseProperty (Material mat,float t) {
Color c = Color.Lerp(renBaseColor,sparkBastoidBehavior.flashColor,t);
mat.SetColor("_TintColor",c);
}
public override void SetTransparency (Material mat,float t) {
Color c = mat.GetColor("_TintColor");
c.a = 0.5f * t;
mat.SetColor("_TintColor",c);
}
private Color renBaseColor;

public override void Main () {}
}
