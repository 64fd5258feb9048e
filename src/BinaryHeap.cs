/// <summary>
/// Min-heap ordered by fValue in a flat array, with the children of slot i at 2i+1 and 2i+2.
/// addNode places a node at slot count and sifts it up, and popRoot moves the last node to slot 0
/// and sifts it down, so slot 0 holds the smallest fValue.
/// </summary>
public class BinaryHeap<T> where T : IfValue
{
	private const int defaultSize = 32;

	private int maxCount = 32;

	public T[] data;

	public int count;

	public BinaryHeap()
	{
		this.data = new T[32];
	}

	private void reSize()
	{
		// Capacity grows by 32 slots per call (32, then 64, then 96), and only the count live
		// entries are copied.
		this.maxCount += 32;
		T[] resized = new T[this.maxCount];
		for (int i = 0; i < this.count; i++)
		{
			resized[i] = this.data[i];
		}
		this.data = resized;
	}

	private void upHeap(int index)
	{
		T node = this.data[index];
		// parent(0) is -1 because -1 >> 1 stays -1, and that ends the walk at the root.
		for (int parentIndex = this.parent(index); parentIndex > -1; parentIndex = this.parent(index))
		{
			if (!(node.fValue < this.data[parentIndex].fValue))
			{
				break;
			}
			this.data[index] = this.data[parentIndex];
			index = parentIndex;
		}
		this.data[index] = node;
	}

	public void addNode(T node)
	{
		if (this.count >= this.maxCount)
		{
			this.reSize();
		}
		this.data[this.count] = node;
		this.upHeap(this.count);
		this.count++;
	}

	private int parent(int index)
	{
		return index - 1 >> 1;
	}

	private int child1(int index)
	{
		return (index << 1) + 1;
	}

	private int child2(int index)
	{
		return (index << 1) + 2;
	}

	private void downHeap(int index)
	{
		T node = this.data[index];
		while (true)
		{
			int first = this.child1(index);
			if (first >= this.count)
			{
				break;
			}
			int second = this.child2(index);
			int smallest;
			if (second >= this.count)
			{
				smallest = first;
			}
			else
			{
				// On equal fValue the first child is chosen.
				smallest = ((this.data[first].fValue <= this.data[second].fValue) ? first : second);
			}
			if (!(this.data[smallest].fValue < node.fValue))
			{
				break;
			}
			this.data[index] = this.data[smallest];
			index = smallest;
		}
		this.data[index] = node;
	}

	public T popRoot()
	{
		// An empty heap returns default(T) instead of throwing.
		if (this.count == 0)
		{
			return default(T);
		}
		T result = this.data[0];
		this.count--;
		this.data[0] = this.data[this.count];
		this.data[this.count] = default(T);
		this.downHeap(0);
		return result;
	}

	public void clear()
	{
		for (int i = 0; i < this.count; i++)
		{
			this.data[i] = default(T);
		}
		this.count = 0;
	}
}
