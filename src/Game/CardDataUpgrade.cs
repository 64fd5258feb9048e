namespace Game
{
    /// <summary>
    /// The attribute points skills add to a card (Card.CaculateSkillUpdrade), summed over
    /// several skills with Add.
    /// </summary>
    public class CardDataUpgrade
    {
        public int m_HealthPoint;
        public int m_AttackValue;
        public int m_IntValue;
        public int m_SkillPoint;

        public CardDataUpgrade()
        {
        }

        public void Add(CardDataUpgrade data)
        {
            m_HealthPoint += data.m_HealthPoint;
            m_AttackValue += data.m_AttackValue;
            m_IntValue += data.m_IntValue;
            m_SkillPoint += data.m_SkillPoint;
        }
    }
}
