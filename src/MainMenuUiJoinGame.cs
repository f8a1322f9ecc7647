/*
 * Lets the player join a room by typing its numeric Id. Update keeps Join enabled only while text
 * is present, and Join parses the text as an int before calling Photon_MainMenu.JoinCustomGame.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiJoinGame : MonoBehaviour
{
    public InputField InputField;
    public Button JoinButton;

    string EnteredRoomID
    {
        get
        {
            // Reads the displayed text component of the field.
            return InputField.textComponent.text;
        }
    }

    void Start()
    {

    }

    void Update()
    {
        var isNoRoomId = string.IsNullOrEmpty(EnteredRoomID);
        JoinButton.interactable = !isNoRoomId;
    }

    public void Join()
    {
        if (string.IsNullOrEmpty(EnteredRoomID))
        {
            Debug.LogError("No room ID");
            return;
        }

        Photon_MainMenu photonMenu = FindObjectOfType<Photon_MainMenu>();
        if (photonMenu != null)
        {
            int roomId;
            // Non-numeric text such as "12a" is logged and ignored.
            if (!int.TryParse(EnteredRoomID, out roomId))
            {
                Debug.LogError("Invalid room ID");
                return;
            }
            photonMenu.JoinCustomGame(roomId);
        }
        else
        {
            Debug.LogError("Photon menu");
        }
    }
}
