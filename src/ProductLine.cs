/// <summary>
/// Define the major product lines.
/// </summary>
public enum ProductLine
{
    /// <summary>
    /// The members have no explicit values, so inserting one shifts the values of every member
    /// after it.
    /// </summary>
    MansionsOfMadness1stEd, // 1st Edition content
    MansionsOfMadness2ndEd, // 2nd Edition content
    Figures, // miniatures
}
