/*
 * Draws an animated selection outline. Init shows the parent, builds a closed path of Vectrosity
 * lines from the Points markers, fades the image in and sends the trail object round the path
 * repeatedly. Hide either turns everything off at once or fades the image and trail out first;
 * both end by deactivating the parent, which stops the coroutines. Init stops running coroutines
 * first, so calling it again restarts the animation instead of stacking a second one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectorSwordItem : MonoBehaviour
{
    [SerializeField]
    GameObject[] Points;

    [SerializeField]
    TrailRenderer trail;

    [SerializeField]
    tk2dSprite image;

    List<Vectrosity.VectorLine> lines;

    public void Init()
    {
        StopAllCoroutines();

        gameObject.transform.parent.gameObject.SetActive(true);
        trail.gameObject.SetActive(false);
        image.gameObject.SetActive(false);

        // Points needs at least 12 entries, and only x and y of their world positions are used.
        Vector2[] points = new Vector2[Points.Length];
        for (int i = 0; i < Points.Length; i++)
        {
            points[i] = new Vector2(Points[i].transform.position.x, Points[i].transform.position.y);
        }

        lines = new List<Vectrosity.VectorLine>();
        int k = 0;
        // Each pass adds a 9-segment spline through markers 3i to 3i+2, sampled into 10 points,
        // and a straight line to the next group's first marker. The last group and the closing
        // line back to marker 0 bring the total to 8 lines.
        for(int i = 0; i < 3; i++)
        {
            lines.Add(new Vectrosity.VectorLine("line", new Vector2[10], null, 1.0f, Vectrosity.LineType.Continuous));
            lines[k].MakeSpline(new Vector2[]{ points[i*3 + 0], points[i*3 + 1], points[i*3 + 2]}, 9);
            k++;

            lines.Add(new Vectrosity.VectorLine("top", new Vector2[]{ points[i * 3 + 2], points[i * 3 + 3] }, null, 1.0f, Vectrosity.LineType.Continuous));
            k++;
        }

        lines.Add(new Vectrosity.VectorLine("line", new Vector2[10], null, 1.0f, Vectrosity.LineType.Continuous));
        lines[k].MakeSpline(new Vector2[] { points[9], points[10], points[11] }, 9);
        lines.Add(new Vectrosity.VectorLine("top", new Vector2[] { points[11], points[0] }, null, 1.0f, Vectrosity.LineType.Continuous));

        StartCoroutine(ShowImage());
        StartCoroutine(AnimateTrail());
    }

    IEnumerator ShowImage()
    {
        image.gameObject.SetActive(true);
        image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);

        // Fades in over about a third of a second.
        for (float t = 0f; t < 1f; t += Time.deltaTime * 3f)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, t);
            yield return null;
        }
        image.color = new Color(image.color.r, image.color.g, image.color.b, 1f);
        yield return null;
    }

    /// <summary>
    /// Runs about 0.2 s, shortening the trail lifetime from 1 to 0 while fading the image, then
    /// turns off the trail, the image and the parent.
    /// </summary>
    IEnumerator HideAnim()
    { 
        for (float t = 0f; t < 1f; t += Time.deltaTime*5f)
        {
            trail.time = 1-t;
            image.color = new Color(image.color.r, image.color.g, image.color.b, 1-t);
            yield return null;
        }
        image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);
        image.gameObject.SetActive(false);

        trail.gameObject.SetActive(false);
        gameObject.transform.parent.gameObject.SetActive(false);
        yield return null;
    }

    IEnumerator AnimateTrail()
    {
        // The loop ends once the object is deactivated, and each pass covers all lines in order.
        while (gameObject.activeInHierarchy)
        {
            trail.gameObject.SetActive(true);
            trail.time = 1;

            for (int i = 0; i < lines.Count; i++)
            {
                for (float dist = 0; dist < 1f; dist += Time.deltaTime * 350 / lines[i].GetLength())
                {
                    Vector2 point = lines[i].GetPoint01(dist);
                    trail.gameObject.transform.position = new Vector3(point.x, point.y, trail.transform.position.z);
                    yield return null;
                }
            }
        }
    }

    public void Hide(bool anim)
    {
        if (anim)
        {
            StartCoroutine(HideAnim());
        }
        else 
        {
            image.gameObject.SetActive(false);
            trail.gameObject.SetActive(false);
            gameObject.transform.parent.gameObject.SetActive(false);
        }
    }
}
