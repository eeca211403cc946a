using UnityEngine;

// Asks whether to leave: "yes" quits the game, "no" closes the dialog and gives the game its buttons back.
public class ExitDialog : MonoBehaviour
{
    public UiController uiController;

    void Update()
    {
        Collider2D hit = MyUtils.clickedCollider();
        if (hit == null)
        {
            return;
        }
        if (hit.name == "yes")
        {
            Application.Quit();
        }else if (hit.name == "no")
        {
            gameObject.SetActive(false);
            uiController.setDialogShown(false);
        }
    }
}
