/*
 * Makes a bubble pulse by squashing and stretching its x and y scale, keeping z, and pops it on
 * request with a random sound and a short particle burst before hiding it.
 */
using UnityEngine;
using System.Collections;

public class BubbleScript : MonoBehaviour {

    [SerializeField]
    private ParticleSystem bubblePukParticleSystemPrefab;

    [SerializeField]
    private AudioClip[] pukSound;

    const float speed = 2.2f;

    private void OnEnable() { StartCoroutine(AnimPulse()); }
    private IEnumerator AnimPulse() {
        var from = new Vector3(1.08f, 0.92f, transform.localScale.z);
        var to = new Vector3(0.92f, 1.08f, transform.localScale.z);

        while (enabled) {
            // At speed 2.2 each half-cycle takes about 1/2.2 ≈ 0.45 seconds. Because t stops short
            // of 1, the scale is snapped to the end value afterwards.
            for (float t = 0f; t < 1f; t += speed * Time.deltaTime) {
                transform.localScale = Vector3.Lerp(from, to, t);
                yield return null;
            }

            transform.localScale = to;

            for (float t = 0f; t < 1f; t += speed * Time.deltaTime) {
                transform.localScale = Vector3.Lerp(to, from, t);
                yield return null;
            }

            transform.localScale = from;
        }
    }

    public void Puk() {
        ScriptAudio.PlaySound(pukSound[Random.Range(0, pukSound.Length)]);

        var bubblePukPS = Instantiate(bubblePukParticleSystemPrefab, transform.position, Quaternion.identity) as ParticleSystem;

        Destroy(bubblePukPS.gameObject, 1f);

        // Deactivating the object stops the pulse coroutine, and OnEnable starts it again if the
        // bubble is shown later.
        gameObject.SetActive(false);
    }
}
