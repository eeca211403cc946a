/*
 * Runs one pick-a-box round. setMiniGame chooses a prize set by its 1-based number, Init copies
 * and shuffles that set and covers the boxes, and ShowMiniGame activates the object so that Update
 * runs. Each frame, Update takes a click: close raises OnCancel, and the first click on a box
 * shows its prize and raises OnWin with it. Later clicks are ignored until Init runs again.
 */
using System;
using UnityEngine;

namespace minigame
{
    // The mini games: five games of boxes to pick, each box hiding a prize that may be a win, nothing or a loss.
    public class MiniGameObjects : MonoBehaviour
    {
        public static event Action<float[]> OnWin;
        public static event Action OnCancel;
        /// <summary>
        /// Game n uses row n - 1, which holds four prizes, one per box; a game number outside 1 to
        /// 5 makes Init throw.
        /// </summary>
        private static readonly float[][] PRIZES = { new float[] { 100, 50, 0, -20 }, new float[] { 150, 75, 0, -30 },
            new float[] { 200, 100, 0, -50 }, new float[] { 250, 0, 0, -75 }, new float[] { 500, 200, 0, -100 } };
        public TextMesh titleText;
        // the boxes, each with a collider; the close box has one too
        public TextMesh[] items;
        private int game;
        private float[] prizes;
        private bool picked;

        public void setMiniGame(int game)
        {
            this.game = game;
        }
        public void Init()
        {
            // The set is cloned so the shuffle never reorders the shared table.
            prizes = (float[])PRIZES[game - 1].Clone();
            MyUtils.shuffleArray(prizes);
            picked = false;
            titleText.text = "Mini game " + game + ": pick a box";
            foreach (TextMesh item in items)
            {
                item.text = "?";
            }
        }
        public void ShowMiniGame()
        {
            gameObject.SetActive(true);
        }
        public void CloseMiniGame()
        {
            gameObject.SetActive(false);
        }
        void Update()
        {
            Collider2D hit = MyUtils.clickedCollider();
            if (hit == null || picked)
            {
                return;
            }
            if (hit.name == "close")
            {
                OnCancel();
                return;
            }
            // A box is matched by its GameObject, so the close box and any other collider give -1;
            // a click on the third box shows and pays prizes[2].
            int box = Array.FindIndex(items, item => item.gameObject == hit.gameObject);
            if (box >= 0)
            {
                picked = true;
                items[box].text = prizes[box] + "";
                OnWin(new float[] { prizes[box] });
            }
        }
    }
}
