/*
 * Helpers for the game's scripts: an in-place shuffle and the collider under this frame's click.
 */
using UnityEngine;

public static class MyUtils
{
    public static void shuffleArray(float[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            // Fisher–Yates: j runs from 0 to i inclusive because the int Range excludes its
            // maximum, and a seeded Random repeats the order.
            int j = Random.Range(0, i + 1);
            float swap = array[i];
            array[i] = array[j];
            array[j] = swap;
        }
    }

    // the collider that the player clicked on in this frame, or null
    public static Collider2D clickedCollider()
    {
        if (!Input.GetMouseButtonDown(0))
        {
            return null;
        }
        Vector3 position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        return Physics2D.OverlapPoint(new Vector2(position.x, position.y));
    }
}
