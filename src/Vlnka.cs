/*
 * Loops forever, moving the wave sprite from its parent's origin to its scene-placed position
 * while fading it out, then snapping to the end fully transparent and starting again.
 */
using UnityEngine;
using System.Collections;

public class Vlnka : MonoBehaviour {

	//переменные анимации вольнки

	Vector3 FinalPosition;
	[SerializeField]
	tk2dSprite WaveSprite;
	GameObject WaveObj;

	void Start () {

		WaveObj = WaveSprite.gameObject;
		FinalPosition = WaveObj.transform.localPosition;

		StartCoroutine(MoveWave());
	}

	//функция анимации волнки
	IEnumerator MoveWave(){

		while(true){

			float t = 0;
			while (t<1){

				WaveObj.transform.localPosition = Vector3.Lerp(Vector3.zero, FinalPosition, t);
				WaveSprite.color = new Color(WaveSprite.color.r, WaveSprite.color.g, WaveSprite.color.b,1 - t);

				yield return null;
				// At 0.5 per second each pass takes about two seconds.
				t+=0.5f*Time.deltaTime;
			}

			WaveObj.transform.localPosition = FinalPosition;
			WaveSprite.color = new Color(WaveSprite.color.r, WaveSprite.color.g, WaveSprite.color.b,0);

		}


	}

}
