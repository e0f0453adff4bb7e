/*
 * Draws a centered row of page dots and marks the current page. updateInfo grows a pool of cloned
 * dots to the page count, lays them out and hides any surplus. changePage only moves the marker
 * and indexes the pool up to pageNumber, so updateInfo must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class PageHintBarController : MonoBehaviour {
    private const int maxHintPoint = 2;
    private const float hintPointWidth = 0.24f;

    public Transform hintPoint;
    private int pageNumber;
    private int currentPage;

    /// <summary>
    /// The pool only grows. Dots beyond the current page count remain in the list but are hidden.
    /// </summary>
    private List<Transform> hintPointList = new List<Transform>();
    private float startMid = -0.12f;

    public void updateInfo(int number)
    {
        pageNumber = number;
        if (hintPointList.Count < pageNumber)
        {
            for (int i = hintPointList.Count; i < number; i++)
            {
                createNewDisplay();
            }
        }

        // The row is centered on zero. Three pages span 0.48, so the dots sit at -0.24, 0 and
        // 0.24.
        float pointWidth = hintPointWidth * (pageNumber - 1);
        startMid = pointWidth * -0.5f;
        Vector3 pos = Vector3.zero;
        pos.x = startMid;

        for (int i = 0; i < hintPointList.Count; i++)
        {
            if (i < pageNumber)
            {
                if (i == 0)
                {
                    hintPointList[i].localPosition = pos;
                }
                else
                {
                    hintPointList[i].localPosition = hintPointList[0].localPosition + Vector3.right * i * hintPointWidth;
                }
                hintPointList[i].GetComponent<Renderer>().enabled = true;
                // The inner PageDot renderer is the current-page marker.
                hintPointList[i].Find("PageDot").GetComponent<Renderer>().enabled = i == currentPage ? true : false;
            }
            else
            {
                hintPointList[i].GetComponent<Renderer>().enabled = false;
                hintPointList[i].Find("PageDot").GetComponent<Renderer>().enabled = false;
            }
        }
    }

    private void createNewDisplay()
    {
        Transform point = Instantiate(hintPoint) as Transform;
        hintPointList.Add(point);
        point.parent = transform;
        point.localPosition = Vector3.zero;
    }

    public void changePage(int currentPageNum)
    {
        // A page equal to the current one returns at once. Otherwise, pages at or past the count
        // are clamped to the last page.
        if (currentPage == currentPageNum)
        {
            return;
        }

        currentPage = currentPageNum;
        if (currentPage >= pageNumber)
        {
            currentPage = pageNumber - 1;
        }
        for (int i = 0; i < pageNumber; i++)
        {
            hintPointList[i].Find("PageDot").GetComponent<Renderer>().enabled = i == currentPage ? true : false;
        }
    }

    public void hide()
    {
        foreach (Transform point in hintPointList)
        {
            // Each cloned dot must carry a UIIcon component.
            point.GetComponent<UIIcon>().hide();
        }
    }
}
