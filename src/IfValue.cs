/// <summary>
/// An item that BinaryHeap orders by fValue, smallest first.
/// </summary>
public interface IfValue
{
    int fValue { get; }
}
