/*
 * Easing helpers that map a progress value, 0 at start and 1 at end, to a point between start and
 * end; only easeSpring clamps its progress.
 */
using UnityEngine;

public static class myTween  {

	public static Vector3	easeSpring		(Vector3 start, Vector3 end,  float value){
		value = Mathf.Clamp01(value);
		// Both ends are exact: at 0 the result is 0, and at 1 the sine term is multiplied by zero
		// while the factor is 1.
		value = (Mathf.Sin(value *  Mathf.PI * (0.4f + 1.5f * value * value * value)) * Mathf.Pow(1f - value, 2f) + value)*(1f + (1f * (1f - value)));
		return start + (end - start) * value;
	}
	
	public static float		easeSpring		(float start, float end,  float value){
		value = Mathf.Clamp01(value);
		value = (Mathf.Sin(value *  Mathf.PI * (0.4f + 1.5f * value * value * value)) * Mathf.Pow(1f - value, 2f) + value)*(1f + (1f * (1f - value)));
		return start + (end - start) * value;
	}

	public static Vector3	easeOutQuad		(Vector3 start, Vector3 end,  float value){
		end -= start;
		return -end * value * (value - 2) + start;
	}

	public static Vector3	easePulse		(Vector3 start, float magnitude,  float value){
		// Oscillates about start by magnitude times start over two sine cycles, damped by 1 -
		// value, so it is back at start at 0 and 1.
		return start + magnitude*start*Mathf.Sin(4*value*Mathf.PI)*(1-value);		
	}

	public static Vector3	easeInBack		(Vector3 start, Vector3 end,  float value){
		float s = 1.70158f;
		end -= start;
		// Example: value 0.5 gives 0.25 × (2.70158 × 0.5 − 1.70158) ≈ −0.088, so Area's hide from
		// 0 to −320 sits near x = 28, first pulling the wrong way.
		return end*value*value*((s+1)*value - s) + start;		
	}

	public static float	easeInBack		(float start, float end,  float value){
		float s = 1.70158f;
		end -= start;
		return end*value*value*((s+1)*value - s) + start;		
	}
	
	public static Vector3	easeOutBack		(Vector3 start, Vector3 end,  float value){
		float s = 1.70158f;
		end -= start;
		// Shifting value to run from −1 to 0 mirrors easeInBack, overshooting end before settling.
		value--;
		return end*(value*value*((s+1)*value + s) + 1) + start;		
	}

	public static float		easeOutBack			(float start, float end,  float value){
		float s = 1.70158f;
		end -= start;
		value--;
		return end*(value*value*((s+1)*value + s) + 1) + start;		
	}
	

	public static Vector3	easeOutBounce	(Vector3 start, Vector3 end,  float value){
		value /= 1f;
		end -= start;
		if (value < (1 / 2.75f)) {
			return end * (7.5625f * value * value) + start;
		} else if (value < (2 / 2.75f)) {
			value -= (1.5f / 2.75f);
			return end * (7.5625f * (value) * value + .75f) + start;
		} else if (value < (2.5 / 2.75)) {
			value -= (2.25f / 2.75f);
			return end * (7.5625f * (value) * value + .9375f) + start;
		} else {
			// At value 1 this last segment gives 7.5625 × (1 − 2.625/2.75)² + 0.984375 = 1,
			// landing exactly on end.
			value -= (2.625f / 2.75f);
			return end * (7.5625f * (value) * value + .984375f) + start;
		}		
	}
	
	public static Vector3	easeInSine(Vector3 start, Vector3 end, float value){
		end -= start;
		return -end * Mathf.Cos(value/1 * (Mathf.PI/2)) + end + start;
	}
	
	public static Vector3	easeOutSine(Vector3 start, Vector3 end, float value){
		end -= start;
		return end * Mathf.Sin(value * (Mathf.PI/2)) + start;
	}
	
}
