/*
 * Static numeric helpers for random delays, easing curves, two-segment and quadratic
 * interpolation, and rounding to tidy values. PiecewiseParameters feeds InterpolatePiecewise,
 * ThreePointInterpolation feeds EvaluateQuadratic through Determinant, and EasyEase is built from
 * EaseIn and EaseOut. InterpolatePiecewise also writes the shared static interpolationStart flag.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class RenteRa : MonoBehaviour
{
	public static float pauseRelRange = 0.3f;

	public static float rootTwoOverTwo = Mathf.Sqrt(2f) / 2f;

	public static float oneOverOneEighty = 1f / 180f;
	
	public static bool interpolationStart = true;

	public static float RandomPause(float delay) 
	{
        // Scales delay by a random factor between 0.7 and 1.3, so a delay of 2 gives a value from
        // 1.4 to 2.6.
        return UnityEngine.Random.Range(1f - pauseRelRange, 1f + pauseRelRange) * delay;
	}

	/// <summary>
	/// Returns {break x, slope and intercept of line p0–p1, slope and intercept of line p1–p2}.
	/// Each pair of points needs distinct x values. For example, (0,0), (1,2), (3,3) gives {1, 2,
	/// 0, 0.5, 1.5}.
	/// </summary>
	public static float[] PiecewiseParameters(float p0x, float p0y, float p1x, float p1y, float p2x, float p2y)
	{
		float[] parameters = new float[5];
		parameters[0] = p1x;
		parameters[1] = (p1y - p0y) / (p1x - p0x);
		parameters[2] = (p0y * p1x - p0x * p1y) / (p1x - p0x);
		parameters[3] = (p2y - p1y) / (p2x - p1x);
		parameters[4] = (p1y * p2x - p1x * p2y) / (p2x - p1x);
		return parameters;
	}

	public static float InterpolatePiecewise(float[] p, float t)
	{
		float result;
		if (p.Length == 5)
		{
			// At or after the break x the second line is used. With the example above, t=2 gives
			// 0.5*2+1.5=2.5. The flag records which segment was last used.
			if (t >= p[0])
			{
				interpolationStart = false;
				result = p[3] * t + p[4];
			}
			else
			{
				interpolationStart = true;
				result = p[1] * t + p[2];
			}
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public static Vector3 ThreePointInterpolation(float p0x, float p0y, float p1x, float p1y, float p2x, float p2y)
	{
		// calculate the quadratic interpolation coefficients
		Vector3 v = new Vector3(p0x * p0x, p1x * p1x, p2x * p2x);
		Vector3 w = new Vector3(p0x, p1x, p2x);
		Vector3 u = new Vector3(1f, 1f, 1f);
		Vector3 r = new Vector3(p0y, p1y, p2y);
		Vector3 quadratic = new Vector3(0, 0, 0);
		// The quadratic coefficients are solved with Cramer's rule. The vectors v, w and u are the
		// columns of the x², x and 1 matrix. If two x values coincide, the determinant is near
		// zero and the zero vector is returned.
		float detM = Determinant(v, w, u);

		if (!Mathf.Approximately(detM, 0)) 
		{
			quadratic[0] = Determinant(r, w, u);
			quadratic[1] = Determinant(v, r, u);
			quadratic[2] = Determinant(v, w, r);
			quadratic /= detM;
		}
			
		return quadratic; 
	}

	public static float Determinant(Vector3 x, Vector3 y, Vector3 z)
	{
		// Gives the determinant of the 3x3 matrix whose columns are x, y and z.
		return x[0] * (y[1] * z[2] - z[1] * y[2]) + 
				y[0] * (z[1] * x[2] - x[1] * z[2]) + 
					z[0] * (x[1] * y[2] - y[1] * x[2]);
	}

	public static float EvaluateQuadratic(Vector3 abc, float t)
	{
		return abc[0] * t * t + abc[1] * t + abc[2];
	}

	public static Vector3 DivideVectors(Vector3 v1, Vector3 v2)
	{
		Vector3 result = default(Vector3);
		for (int i = 0; i < 3; i++)
			if (!Mathf.Approximately(v2[i], 0))
				result[i] = v1[i] / v2[i];
			else
				result[i] = 0f;
		return result;
	}
	
	public static float EasyEase(float linT)
	{
		// Joins an ease-in half and an ease-out half scaled to meet at 0.5. For example, 0.25
		// gives 2*0.0625=0.125, and 0.75 gives 2*(0.9375-0.5)=0.875.
		return linT <= 0.5 ? 2f * EaseIn(linT) : 2f * (EaseOut(linT) - 0.5f);
	}
	
	// suppose: p(t) = -t^2 + 2t with domain t = [0, 1]. then:
	// p(0.5) is farther than half
	// p(0.1) is less than one tenth
	// p(0.9) is more than nine tenths
	public static float EaseOut(float t)
	{
		float tt = Mathf.Clamp01(t);
		return tt * (2f - tt);
	}
	
	// t^2 with domain t = [0, 1];
	// p(0.5) is less than half
	// p(0.9) is less than nine tenths
	public static float EaseIn(float t) 
	{
		float tt = Mathf.Clamp01(t);
		return tt * tt;
	}

	public static float Envelope(float t)
	{
		// The result is 0 at both t=0 and t=1, with a bump between them. For example, t=0.5 gives
		// y=0.75 and a result of 4*0.75*0.0625*1.25≈0.234.
		float y = EaseOut(t);
		return 4f * y * (1f - y) * (1f - y) * (2f - y);
	}

	// Round functions such as to tolerate error using to int conversions
	public static int GameRounding(float amount)
	{
		int result;
		if (amount > 0)
		{
			// The step size depends on the magnitude of half the amount. Amounts below 20 round to
			// whole numbers with a minimum of 1, so 0.3 gives 1. From 20 up to 200 the step is 5,
			// so 37 gives 35. Each further power of ten uses steps of 10, 50, 100 and then 500.
			int powerOfTen = Mathf.Max(0, Mathf.FloorToInt(Mathf.Log10(0.5f * amount)));
			switch(powerOfTen)
			{
			case 0:
				result = Mathf.Max(1, Mathf.RoundToInt(amount));
				break;
			case 1:
				result = Mathf.RoundToInt(amount / 5f) * 5;
				break;
			case 2:
				result = Mathf.RoundToInt(amount / 10f) * 10;
				break;
			case 3: 
				result = Mathf.RoundToInt(amount / 50f) * 50;
				break;
			case 4:
				result = Mathf.RoundToInt(amount / 100f) * 100;
				break;
			default:
				result = Mathf.RoundToInt(amount / 500f) * 500;
				break;
			}
		}
		else
		{
			// Zero and negative amounts give 0.
			result = 0;
		}
		return result;
	}
	
	public virtual void Main()
	{
	}
}
