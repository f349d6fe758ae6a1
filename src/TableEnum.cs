/// <summary>
/// 테이블 값으로 쓰이는 열거형.
/// </summary>
public static class TableEnum
{
    // 적 AI 난이도. Balance / AttackUp / DefenceUp 은 초보용, 나머지는 한 단계마다 방어 확률 +10
    public enum EnamyDifficulty
    {
        Normal = 1,
        Hard,
        Expert,
        Balance = 10,
        AttackUp,
        DefenceUp,
    }

    public enum EnamySkillType
    {
        None,
    }

    // 대전 보상 골드
    public enum PvPRewardGold
    {
        Lose = 1500,
        Win = 2000,
    }
}
