/// <summary>
/// A skill a weapon gadget carries, set up on the gadget prefab, with the description the
/// customization screen shows.
/// </summary>
[System.Serializable]
public class ItemSkill
{
    /// <summary>
    /// Localization term of the skill's description.
    /// </summary>
    public string SkillDescription;
}
