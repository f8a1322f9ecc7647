/// <summary>
/// Kind of a message box window; MainMenuUiMessageBox shows the first window of its list whose
/// MessageWindowType matches.
/// </summary>
public enum MainMenuUiMessageBoxType
{
    Message,
    MessageChoose,
    MessageReward,
    MessageChests,
    Accept,
    AcceptCancel
}
