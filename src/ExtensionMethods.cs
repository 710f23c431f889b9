/*
 * UI helpers as extension methods: an in-place random shuffle, anchoring a RectTransform to a
 * fractional rectangle, clearing the alpha of an Image or TMP_Text, and fading a Button in or out
 * with DOTween while switching its interactivity.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class ExtensionMethods
{
    /// <summary>
    /// Knuth shuffle algorithm :: courtesy of Wikipedia :)
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        // Each pass swaps slot i with a random slot from i to n-1, i included; the last slot has
        // nothing after it, so the loop stops before it.
        for (int i = 0; i < n - 1; i++)
        {
            // Unity's next random is an exclusive-max number
            int r = Random.Range(i, n);
            T tmp = list[i];
            list[i] = list[r];
            list[r] = tmp;
        }
    }

    /// <summary>
    /// x carries the horizontal min and max anchors and y the vertical ones; x=(0,0.5), y=(0,1)
    /// fills the parent's left half, and zero offsets pin the edges to the anchors.
    /// </summary>
    public static void SetRectPosition(this RectTransform rectTransform, Vector2 x, Vector2 y)
    {
        rectTransform.anchorMin = new Vector2(x.x, y.x);
        rectTransform.anchorMax = new Vector2(x.y, y.y);
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
    }

    /// <summary>
    /// Keeps the RGB values and sets alpha to 0; the TMP_Text overload below does the same.
    /// </summary>
    public static void SetInvisible(this Image image)
    {
        float r = image.color.r;
        float g = image.color.g;
        float b = image.color.b;

        image.color = new Color(r, g, b, 0);
    }

    public static void SetInvisible(this TMP_Text text)
    {
        float r = text.color.r;
        float g = text.color.g;
        float b = text.color.b;

        text.color = new Color(r, g, b, 0);
    }

    public static void Interactable(this Button button, bool enabled, bool canDisableGO = true, float fadeTime = 0.25f, float fadeReducation = 0f, GameObject toggleContainer = null)
    {
        Image buttonImage = button.GetComponent<Image>();
        Text text = button.GetComponentInChildren<Text>();
        TMP_Text TMPtext = button.GetComponentInChildren<TMP_Text>();

        // Until the tweens finish, interactable holds the opposite of the target; the completion
        // callbacks set the final value.
        button.interactable = !enabled;

        var sequence = DOTween.Sequence();

        float fadeValue = 0;

        button.gameObject.SetActive(true);

        switch (enabled)
        {
            case true:

                if (toggleContainer)
                {
                    toggleContainer.SetActive(true);
                }

                // fadeReducation moves the target alpha toward the middle: 0.3 gives 0.7 when
                // showing and 0.3 when hiding.
                fadeValue = 1 - fadeReducation;
                sequence.Append(buttonImage.DOFade(fadeValue, fadeTime));
                sequence.AppendInterval(0.1f);

                if (text != null)
                {
                    sequence.Append(text.DOFade(fadeValue, fadeTime));
                }
                else if (TMPtext != null)
                {
                    sequence.Append(TMPtext.DOFade(fadeValue, fadeTime));
                }

                sequence.AppendInterval(0.05f).OnComplete(() =>
                {
                    button.interactable = enabled;
                });
                break;
            case false:

                fadeValue = 0 + fadeReducation;
                // Here the text and image tweens run side by side, and only the image fade's
                // completion applies the final state and the deactivations.
                if (text != null)
                {
                    text.DOFade(fadeValue, fadeTime);
                }
                else if (TMPtext != null)
                {
                    TMPtext.DOFade(fadeValue, fadeTime);
                }

                buttonImage.DOFade(fadeValue, fadeTime).OnComplete(() =>
                {
                    button.interactable = enabled;

                    if (canDisableGO)
                    {
                        button.gameObject.SetActive(false);
                    }

                    if (toggleContainer)
                    {
                        toggleContainer.SetActive(false);
                    }
                });
                break;
        }
    }
}
