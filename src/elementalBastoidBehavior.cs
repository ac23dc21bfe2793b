/*
 * Drives mech materials through _TintColor rather than shininess: GetBaseProperty stores the tint,
 * SetBaseProperty blends it toward the shared flash color, and alpha stays at half the fade value.
 */
using UnityEngine;

[System.Serializable]
public class elementalBastoidBehavior : mechBastoidBehavior {
public override void GetBaseProperty (Material mat) {
if (mat.HasProperty ("_TintColor")) {
renBaseColor = mat.GetColor ("_TintColor");}
}
public override void SetBaseProperty (Material mat,float t) {
Color c = Color.Lerp(renBaseColor,sparkBastoidBehavior.flashColor,t);
c.a = 0.5f * currentAlpha;
mat.SetColor("_TintColor",c);
}
public override void SetTransparency (Material mat,float t) {
Color c = mat.GetColor("_TintColor");
c.a = 0.5f * t;
mat.SetColor("_TintColor",c);
}
private Color renBaseColor;

public override void Main () {
}
}
