/*
 * Turns an optional linked element on at pointer enter and off at exit. A null element is ignored.
 */
using UnityEngine;
using DG.Tweening;

public class HoverEffect : MonoBehaviour
{
    public GameObject elementToShow;

    public void OnPointerEnter()
    {
        if(elementToShow != null)
            elementToShow.SetActive(true);
    }

    public void OnPointerExit()
    {
        if(elementToShow != null)
            elementToShow.SetActive(false);
    }
}
