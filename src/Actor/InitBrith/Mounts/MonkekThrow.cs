/// <summary>
/// Like MonkeyPush, but each hero it touches gets MonkeySkillEffect3 tagged with the owner and 25f,
/// once per hero.
/// </summary>
public class MonkekThrow : MonkeyPush
{
	public override void ChangeSkill(Hero hero)
	{
		pushedHeros.Add(hero);
		hero.setPropEffect("MonkeySkillEffect3", this.owner, 25f);
	}
}
