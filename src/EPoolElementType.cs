/// <summary>
/// 풀 종류별 기본 크기 (ObjectPoolMng 할당 수).
/// </summary>
public enum EPoolElementType
{
    PoolElement_GameObjectSignal = 5,
}
