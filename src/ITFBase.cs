/// <summary>
/// TFMng 가 만들고 관리하는 TF 의 표식. T 는 TF 자신.
/// </summary>
public interface ITFBase<T> where T : class
{
}
