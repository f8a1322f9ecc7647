/*
 * Holds the avatar, name and status widgets of one friend row.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendElement : MonoBehaviour
{
    public Image Avatar;
    public Text Nickname;
    public Text Status;
}
