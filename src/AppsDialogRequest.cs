using System;
using System.Collections;
using UnityEngine;

namespace dialogrequest
{
    // The menu dialog, where the player gets more credits; it counts up the credits that ads brought in.
    public class AppsDialogRequest : MonoBehaviour
    {
        public TextMesh winningsText;

        public void StartWinningsCounter(int points)
        {
            StopCoroutine("winningsCoroutine");
            StartCoroutine("winningsCoroutine", points);
        }
        IEnumerator winningsCoroutine(int points)
        {
            for (int shown = 0; shown < points; shown += Math.Max(1, points / 20))
            {
                winningsText.text = shown + "";
                yield return null;
            }
            winningsText.text = points + "";
        }
    }
}
