using System.Collections;
using UnityEngine;

// One reel: it spins through its strip, stops on its result and tells its listener the three symbols shown.
public class Wheel : MonoBehaviour
{
    public interface OnRotationFinishedListener
    {
        void onRotationFinished(ICollection symbolNames);
    }
    public OnRotationFinishedListener RotationFinishedListener;
    // the stop to land on, or -1 for a random one
    public int ResultIndex = -1;
    public int reelIndex;
    // the rows shown, top to bottom
    public GameObject[] symbols;
    // in half symbols: the reel moves half a symbol a frame
    private int position;

    void Start()
    {
        show();
    }
    public void doSpin()
    {
        StartCoroutine("spinCoroutine");
    }
    IEnumerator spinCoroutine()
    {
        int stop = ResultIndex >= 0 ? ResultIndex : Random.Range(0, ResultChecker.Instance.reels[reelIndex].Length);
        for (float end = Time.time + 0.6f + 0.3f * reelIndex; Time.time < end; position++)
        {
            show();
            yield return null;
        }
        position = 2 * stop;
        RotationFinishedListener.onRotationFinished(show());
    }
    private string[] show()
    {
        string[] strip = ResultChecker.Instance.reels[reelIndex];
        string[] names = new string[symbols.Length];
        for (int row = 0; row < symbols.Length; row++)
        {
            names[row] = strip[(position / 2 + row) % strip.Length];
            symbols[row].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(names[row]);
        }
        return names;
    }
    public GameObject getSymbolAt(int position)
    {
        return symbols[position / 2];
    }
}
