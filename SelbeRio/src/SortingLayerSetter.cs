/*
 * When setSortingLayer is called, sets the sorting layer and order of every sprite renderer on
 * this object and its descendants, inactive ones included.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingLayerSetter : MonoBehaviour {

    public string layerName = "foreground1";

    public int sortingOrder;

    public void setSortingLayer() {
        Debug.Log("Update layers called!");
        foreach (Transform child in GetComponentsInChildren<Transform>(true)) {
            SpriteRenderer rend = child.GetComponent<SpriteRenderer>();
            if (rend) {
                rend.sortingLayerName = layerName;
                rend.sortingOrder = sortingOrder;
            }
        }
    }

}
