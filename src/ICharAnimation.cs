/// <summary>
/// What the character controllers ask of their animation component: the hurt reaction playing and
/// whether the attack playing is a skill or a musou skill.
/// </summary>
public interface ICharAnimation
{
    CharAnimation.HitAnimeState GetHitAnimeState();
    bool IsAttackSkill();
    bool IsMusoSkill();
}
