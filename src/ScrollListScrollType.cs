/// <summary>
/// Chooses one of two scroll axes: vertical or horizontal.
/// </summary>
public enum ScrollListScrollType
{
    Vertical,
    Horizontal
}
