/*
 * Spawns the prefabs in items at dropPoint on each F press, in list order, wrapping back to the
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemDropper : MonoBehaviour
{
    public List<GameObject> items = new List<GameObject>();
    public Transform dropPoint;
    private int index = 0;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F))
        {
            DropItem();
        }
    }

    void DropItem()
    {
        if (items == null || items.Count == 0)
            return;

        Instantiate(items[index], dropPoint.position, Quaternion.identity);

        // Round robin: with three items, presses spawn indices 0, 1, 2, then 0 again.
        index++;

        if (index >= items.Count)
            index = 0;
    }
}
