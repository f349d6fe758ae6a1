/// <summary>
/// A row of a table (GTable). <typeparamref name="TKey"/> is the type of the table's key,
/// the first column of the file. The other columns fill the row's public fields of the same name.
/// </summary>
public interface ITableHeader<TKey>
{
}
