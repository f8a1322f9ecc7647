/// <summary>
/// A skill a weapon gadget carries, set up on the gadget prefab. The scripts only ask whether a
/// gadget has any.
/// </summary>
[System.Serializable]
public class ItemSkill
{
}
