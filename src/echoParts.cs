/*
 * Lists the sphere, the fragment transforms and renderers, and the per-fragment direction factors.
 */
using UnityEngine;

public class echoParts : MonoBehaviour
{
	public Transform sphere;
	public Renderer[] partsRendererList;
	public Transform[] partsList;
	public float[] partsDirectionList;
}
