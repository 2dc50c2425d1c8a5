/// <summary>
/// Concrete SkillSystem with no additions, so the abstract base can exist as a component.
/// </summary>
public class StandardSkillSystem : SkillSystem
{

}
