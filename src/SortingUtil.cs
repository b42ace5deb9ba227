/*
 * Reads the renderer's sorting layer id, name and order every frame and copies them into public
 * fields.
 */
using UnityEngine;

public class SortingUtil : MonoBehaviour
{
    public int sortingLayerId;
    public string sorttingLayerName;
    public int sortingOrder;
    Renderer myRender;

    void Start()
    {
        myRender = GetComponent<Renderer>();
    }

    void Update()
    {
        sortingLayerId = myRender.sortingLayerID;
        sortingOrder = myRender.sortingOrder;
        sorttingLayerName = myRender.sortingLayerName;
    }
}
