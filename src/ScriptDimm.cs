/*
 * Fades a dimming sprite's alpha in and out and works with a tk2dSprite, a SpriteRenderer, or both
 * on the same object. Awake makes it fully transparent. Show activates the object and fades up to
 * a target alpha; Hide fades to zero and then deactivates the object. Each call first stops any
 * running fade, and each fade starts from the current color, so an interrupted fade continues from
 * its partial alpha instead of jumping.
 */
using UnityEngine;
using System.Collections;

public class ScriptDimm : MonoBehaviour {

    tk2dSprite spriteComponent;
    SpriteRenderer spriteRenderer;

    float targetAlpha;

    void Awake()
    {
        spriteComponent = GetComponent<tk2dSprite>();
        if (spriteComponent != null)
        {
            // Only alpha is zeroed; the tint set in the editor is kept for later fades.
            spriteComponent.color = new Color(spriteComponent.color.r, spriteComponent.color.g, spriteComponent.color.b, 0);
        }
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 0);
        }
    }

    public void Show(float dimmValue = 0.5f)
    {
        targetAlpha = dimmValue;

        // Activation must come before StartCoroutine, because Unity cannot start coroutines on an
        // inactive object.
        gameObject.SetActive(true);

        StopAllCoroutines();

        if (spriteComponent != null)
        {
            StartCoroutine(AnimShowSprite());
        }

        if (spriteRenderer != null)
        {
            StartCoroutine(AnimShowRenderer());
        }
    }

    public void Hide()
    {
        // Hiding an already inactive object does nothing, which also avoids starting a coroutine
        // on it.
        if (gameObject.activeSelf)
        {
            StopAllCoroutines();

            if (spriteComponent != null)
            {
                StartCoroutine(AnimHideSprite());
            }

            if (spriteRenderer != null)
            {
                StartCoroutine(AnimHideRenderer());
            }
        }
    }

    IEnumerator AnimShowSprite()
    {
        Color startColor = spriteComponent.color;
        Color finalColor = new Color(spriteComponent.color.r, spriteComponent.color.g, spriteComponent.color.b, targetAlpha);

        // Real time is used, so the fade runs at the same speed when Time.timeScale is 0 or
        // changed.
        float startTime = Time.realtimeSinceStartup;

        float t = 0.0f;

        while (t < 1)
        {
            spriteComponent.color = Color.Lerp(startColor, finalColor, t);

            yield return null;

            // t reaches 1 after about 1 / 2.1 ≈ 0.48 seconds; the color is then set to the final
            // value, because the last lerp step stays below 1.
            t = 2.1f * (Time.realtimeSinceStartup - startTime);
        }

        spriteComponent.color = finalColor;
    }

    IEnumerator AnimHideSprite()
    {
        Color startColor = spriteComponent.color;
        Color finalColor = new Color(spriteComponent.color.r, spriteComponent.color.g, spriteComponent.color.b, 0);

        float startTime = Time.realtimeSinceStartup;

        float t = 0.0f;

        while (t < 1)
        {
            spriteComponent.color = Color.Lerp(startColor, finalColor, t);

            yield return null;

            t = 2.1f * (Time.realtimeSinceStartup - startTime);
        }

        spriteComponent.color = finalColor;

        // Deactivation waits until the fade finishes; Show can still restart before that, since it
        // stops this coroutine.
        gameObject.SetActive(false);
    }



    IEnumerator AnimShowRenderer()
    {
        Color startColor = spriteRenderer.color;
        Color finalColor = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, targetAlpha);

        float startTime = Time.realtimeSinceStartup;

        float t = 0.0f;

        while (t < 1)
        {
            spriteRenderer.color = Color.Lerp(startColor, finalColor, t);

            yield return null;

            t = 2.1f * (Time.realtimeSinceStartup - startTime);
        }

        spriteRenderer.color = finalColor;
    }


    IEnumerator AnimHideRenderer()
    {
        Color startColor = spriteRenderer.color;
        Color finalColor = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 0);

        float startTime = Time.realtimeSinceStartup;

        float t = 0.0f;

        while (t < 1)
        {
            spriteRenderer.color = Color.Lerp(startColor, finalColor, t);

            yield return null;

            t = 2.1f * (Time.realtimeSinceStartup - startTime);
        }

        spriteRenderer.color = finalColor;

        gameObject.SetActive(false);
    }
}
