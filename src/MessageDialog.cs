using UnityEngine;

// A message over the game: its title and text are shown while its object is active.
public class MessageDialog : MonoBehaviour
{
    public enum MessageType { OK, NO_CREDITS }
    public TextMesh titleText, messageText;
    public string Message { get; set; }
    public string Title { get; set; }
    public MessageType Type { get; set; }
    public bool BlurBg { get; set; }

    void Update()
    {
        titleText.text = Title;
        messageText.text = Message;
    }
}
