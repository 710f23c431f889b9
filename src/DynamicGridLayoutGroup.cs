/*
 * Sizes the cells of a GridLayoutGroup so a given number of elements fill its RectTransform. Awake
 * caches both components, so ResizeGridElements works only after it has run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(GridLayoutGroup))]
public class DynamicGridLayoutGroup : MonoBehaviour
{
    [SerializeField]
    private int columnSize = 2;
    [SerializeField]
    private int rowSize = 2;

    [HideInInspector]
    private RectTransform rectTransform;
    [HideInInspector]
    private GridLayoutGroup gridLayoutGroup;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        gridLayoutGroup = GetComponent<GridLayoutGroup>();
    }

    public void ResizeGridElements(int elementsCount)
    {
        if (SetRowSize(elementsCount))
        {
            int cellWidth = (int)(rectTransform.rect.width / columnSize);
            int cellHeigth = (int)(rectTransform.rect.height / rowSize);

            // Vertical spacing is shared among the rows and rounded up, e.g. spacing 10 over 3
            // rows removes 4 from each cell height.
            int spacingYPerRows = (int)Math.Ceiling(gridLayoutGroup.spacing.y / rowSize);

            cellHeigth -= spacingYPerRows;

            gridLayoutGroup.cellSize = new Vector2(cellWidth, cellHeigth);
        }
    }

    private bool SetRowSize(int elementsCount)
    {
        // The divisor is a literal 2, so 5 elements give Ceiling(2.5) = 3 rows.
        rowSize = (int)Math.Ceiling(elementsCount / 2.0f);
        return true;
    }
}
