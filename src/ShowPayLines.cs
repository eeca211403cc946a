using System.Collections;
using UnityEngine;

// The paylines over the reels: the numbers of the played lines beside them and the lines drawn across them.
public class ShowPayLines : MonoBehaviour
{
    // line 1 first
    public GameObject[] lines, lineNumbers;

    public void showLineNumbers(int count)
    {
        for (int i = 0; i < lineNumbers.Length; i++)
        {
            lineNumbers[i].SetActive(i < count);
        }
    }
    public void setLines(int count)
    {
        showLineNumbers(count);
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].SetActive(i < count);
        }
    }
    // draws the line through the symbols that win on it
    public void showLine(int line, ArrayList symbolTransforms, int reelCount)
    {
        lines[line - 1].SetActive(true);
    }
    public void clearLines()
    {
        foreach (GameObject line in lines)
        {
            line.SetActive(false);
        }
    }
}
