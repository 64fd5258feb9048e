using UnityEngine;

/// <summary>
/// A list shown a page at a time. It makes one page of items from the item prefab, has the caller
/// lay them out and fill each with its data, and scrolls sideways by pageDistance to the next or
/// previous page, by the arrows or by a drag on its "ScrollPanel" area. Items beyond the end of the
/// data are hidden. Clicks on items reach the caller through the callbackAdapter message that
/// MakeItem is given, and every change of page is reported through the page-changed callback.
/// The items are made when first needed (a page set or turned, ExtractItems, or else the panel's
/// first frame), never inside CreatePanel, so the callbacks may use the panel it returns.
/// </summary>
public class TouchScrollPanel : MonoBehaviour
{
	public delegate void MakeItem(GameObject item, object data, string callbackAdapter);
	public delegate void LayoutPage(GameObject[] items);
	public delegate void BtnClicked(GameObject src);
	public delegate void PageChanged(TouchScrollPanel src);

	/// <summary>
	/// What CreatePanel builds the list from.
	/// </summary>
	public class Properties
	{
		public GameObject itemPrefab;
		public object[] Data;
		public int itemsPerPage;
		public float pageDistance;
		public LayoutPage layoutCallback;
		public MakeItem makeItemCallback;
		public BtnClicked btnClickedCallback;
		public PageChanged scrollPageChanged;
		public GameObject pageIdxLabelPrefab;
		public Vector3 pageIdxPosition;
	}

	/// <summary>
	/// Passes presses and drags on the panel's drag area to the panel.
	/// </summary>
	private class DragArea : MonoBehaviour
	{
		public TouchScrollPanel panel;

		void OnPress(bool pressed)
		{
			if (panel != null)
				panel.OnAreaPress(pressed);
		}

		void OnDrag(Vector2 delta)
		{
			if (panel != null)
				panel.OnAreaDrag(delta);
		}
	}

	// The message items send to this object when clicked.
	private const string ClickAdapter = "OnItemClicked";
	// Seconds a page takes to scroll in.
	private const float ScrollTime = 0.4f;
	// Share of pageDistance a drag must cover to turn the page.
	private const float DragTurnShare = 0.15f;

	private Properties m_Properties;
	private object[] m_Data;
	private int m_Page = 0;
	// Two page holders: [0] always holds the page shown at rest, [1] the page scrolling in.
	private GameObject[] m_Holders;
	private GameObject[][] m_Items;
	private UILabel m_PageIdxLabel;
	private PageChanged m_ScrollPageChanged;
	private System.Comparison<object> m_SortFunction;
	private bool m_IsEnableDrag = true;
	private bool m_Pressed = false;
	private bool m_Scrolling = false;
	// Side the neighbouring page is out on during a scroll or drag: 1 next, -1 previous, 0 none.
	private int m_ScrollStep = 0;
	// Where the scroll in progress ends: 1 or -1 on the neighbouring page, 0 back on the shown one.
	private int m_TargetStep = 0;
	private float m_Offset = 0f;

	/// <summary>
	/// Adds a copy of panelPrefab under parent and sets the list up in it, on its first page.
	/// </summary>
	public static TouchScrollPanel CreatePanel(GameObject parent, GameObject panelPrefab, Properties properties)
	{
		GameObject go = NGUITools.AddChild(parent, panelPrefab);
		TouchScrollPanel panel = go.GetComponent<TouchScrollPanel>();
		if (panel == null)
		{
			panel = go.AddComponent<TouchScrollPanel>();
		}
		panel.Setup(properties);
		return panel;
	}

	/// <summary>
	/// The listed data, one entry an item. Setting it sorts it with SortFunction, if one is set, and
	/// shows it again from the same page, or the last one if that page is gone.
	/// </summary>
	public object[] Data
	{
		get { return m_Data; }
		set
		{
			m_Data = value != null ? value : new object[0];
			Sort();
			int page = m_Page;
			Settle();
			ShowPage(Mathf.Min(page, LastPage));
			if (m_Page != page)
			{
				NotifyPageChanged();
			}
		}
	}

	public int ItemsPerPage
	{
		get { return m_Properties.itemsPerPage; }
	}

	/// <summary>
	/// The page shown, from 0. Setting it shows that page at once (kept within the pages there are)
	/// and reports the change.
	/// </summary>
	public int Page
	{
		get { return m_Page; }
		set
		{
			Settle();
			ShowPage(Mathf.Clamp(value, 0, LastPage));
			NotifyPageChanged();
		}
	}

	/// <summary>
	/// Called on every change of page in place of the callback the panel was made with.
	/// </summary>
	public PageChanged ScrollPageChanged
	{
		set { m_ScrollPageChanged = value; }
	}

	/// <summary>
	/// Order of the data: the data is sorted with it now and whenever it is set again.
	/// </summary>
	public System.Comparison<object> SortFunction
	{
		set
		{
			m_SortFunction = value;
			Sort();
			Settle();
			ShowPage(m_Page);
		}
	}

	/// <summary>
	/// Whether a drag on the panel turns the page; the arrows and Page work either way.
	/// </summary>
	public bool IsEnableDrag
	{
		set
		{
			m_IsEnableDrag = value;
			if (!value && m_Pressed)
			{
				OnAreaPress(false);
			}
		}
	}

	/// <summary>
	/// Scrolls to the next page; does nothing on the last page.
	/// </summary>
	public void NextPage()
	{
		TurnPage(1);
	}

	/// <summary>
	/// Scrolls to the previous page; does nothing on the first page.
	/// </summary>
	public void PrevPage()
	{
		TurnPage(-1);
	}

	/// <summary>
	/// Brings out the items of the shown page now, made and in place, before the caller moves or
	/// animates its contents: they are made on the panel's first frame otherwise, and a page scroll
	/// in progress is ended.
	/// </summary>
	public void ExtractItems()
	{
		if (m_Holders == null || m_Scrolling || m_Offset != 0f)
		{
			Settle();
			ShowPage(m_Page);
		}
	}

	private int LastPage
	{
		get
		{
			int perPage = Mathf.Max(1, m_Properties.itemsPerPage);
			return Mathf.Max(0, (m_Data.Length + perPage - 1) / perPage - 1);
		}
	}

	private void Setup(Properties properties)
	{
		m_Properties = properties;
		m_ScrollPageChanged = properties.scrollPageChanged;
		m_Data = properties.Data != null ? properties.Data : new object[0];

		// Drags reach the panel from its drag area when the prefab has one, else from its own
		// collider.
		Transform area = transform.FindChild("ScrollPanel");
		DragArea dragArea = (area != null ? area.gameObject : gameObject).AddComponent<DragArea>();
		dragArea.panel = this;

		if (properties.pageIdxLabelPrefab != null)
		{
			GameObject label = NGUITools.AddChild(gameObject, properties.pageIdxLabelPrefab);
			label.name = "PageIdx";
			label.transform.localPosition = properties.pageIdxPosition;
			m_PageIdxLabel = label.GetComponentInChildren<UILabel>();
		}
	}

	void Start()
	{
		if (m_Holders == null && m_Properties != null)
		{
			ShowPage(m_Page);
		}
	}

	/// <summary>
	/// Makes the items, a page of them in each holder, when they are first needed: not in
	/// CreatePanel, so the callbacks can use the panel it returns.
	/// </summary>
	private void MakeItems()
	{
		m_Holders = new GameObject[2];
		m_Items = new GameObject[2][];
		for (int i = 0; i < m_Holders.Length; i++)
		{
			m_Holders[i] = NGUITools.AddChild(gameObject);
			m_Holders[i].name = "Page" + i;
			m_Items[i] = new GameObject[m_Properties.itemsPerPage];
			for (int j = 0; j < m_Properties.itemsPerPage; j++)
			{
				m_Items[i][j] = NGUITools.AddChild(m_Holders[i], m_Properties.itemPrefab);
				m_Items[i][j].name = m_Properties.itemPrefab.name + j;
			}
			if (m_Properties.layoutCallback != null)
			{
				m_Properties.layoutCallback(m_Items[i]);
			}
		}
	}

	private void Sort()
	{
		if (m_SortFunction != null && m_Data != null)
		{
			System.Array.Sort(m_Data, m_SortFunction);
		}
	}

	/// <summary>
	/// Shows page in the resting holder and hides the other one.
	/// </summary>
	private void ShowPage(int page)
	{
		m_Page = page;
		if (m_Holders == null)
		{
			MakeItems();
		}
		FillHolder(0, page);
		PlaceHolders(0f, 0);
		if (m_PageIdxLabel != null)
		{
			m_PageIdxLabel.text = (m_Page + 1).ToString() + "/" + (LastPage + 1).ToString();
		}
	}

	private void FillHolder(int holder, int page)
	{
		GameObject[] items = m_Items[holder];
		for (int i = 0; i < items.Length; i++)
		{
			int index = page * items.Length + i;
			if (index < m_Data.Length)
			{
				items[i].SetActive(true);
				if (m_Properties.makeItemCallback != null)
				{
					m_Properties.makeItemCallback(items[i], m_Data[index], ClickAdapter);
				}
			}
			else
			{
				items[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Puts the resting holder at offset and, for a step, the holder of the neighbouring page a page
	/// distance beyond it.
	/// </summary>
	private void PlaceHolders(float offset, int step)
	{
		m_Offset = offset;
		m_Holders[0].transform.localPosition = new Vector3(offset, 0f, 0f);
		m_Holders[1].transform.localPosition = new Vector3(offset + step * m_Properties.pageDistance, 0f, 0f);
		m_Holders[1].SetActive(step != 0);
	}

	private void Settle()
	{
		m_Scrolling = false;
		m_ScrollStep = 0;
		m_TargetStep = 0;
		m_Offset = 0f;
	}

	private void TurnPage(int step)
	{
		int page = m_Page + step;
		if (page < 0 || page > LastPage)
		{
			return;
		}
		if (m_Holders == null)
		{
			ShowPage(m_Page);
		}
		if (m_Scrolling)
		{
			// A scroll still running ends at once, so the new one starts from the page it was
			// going to.
			Settle();
			ShowPage(m_Page);
		}
		if (m_ScrollStep != step)
		{
			FillHolder(1, page);
		}
		m_ScrollStep = step;
		m_TargetStep = step;
		m_Scrolling = true;
		m_Page = page;
		PlaceHolders(m_Offset, step);
		if (m_PageIdxLabel != null)
		{
			m_PageIdxLabel.text = (m_Page + 1).ToString() + "/" + (LastPage + 1).ToString();
		}
		NotifyPageChanged();
	}

	private void NotifyPageChanged()
	{
		if (m_ScrollPageChanged != null)
		{
			m_ScrollPageChanged(this);
		}
	}

	void Update()
	{
		if (!m_Scrolling)
		{
			return;
		}
		float target = -m_TargetStep * m_Properties.pageDistance;
		float speed = Mathf.Max(1f, m_Properties.pageDistance) / ScrollTime;
		float offset = Mathf.MoveTowards(m_Offset, target, speed * Time.deltaTime);
		if (offset == target)
		{
			// The page scrolled in is made again in the resting holder, which goes back in place.
			Settle();
			ShowPage(m_Page);
		}
		else
		{
			PlaceHolders(offset, m_ScrollStep);
		}
	}

	private void OnAreaPress(bool pressed)
	{
		if (pressed)
		{
			m_Pressed = m_IsEnableDrag && !m_Scrolling && m_Holders != null;
			return;
		}
		if (!m_Pressed)
		{
			return;
		}
		m_Pressed = false;
		int step = m_ScrollStep;
		if (step != 0 && Mathf.Abs(m_Offset) >= m_Properties.pageDistance * DragTurnShare)
		{
			TurnPage(step);
		}
		else
		{
			// Not dragged far enough, or no page that way: the shown page slides back.
			m_TargetStep = 0;
			m_Scrolling = m_Offset != 0f;
		}
	}

	private void OnAreaDrag(Vector2 delta)
	{
		if (!m_Pressed || !m_IsEnableDrag)
		{
			return;
		}
		float offset = m_Offset + delta.x;
		// Dragging left brings in the next page, dragging right the previous one.
		int step = offset < 0f ? 1 : (offset > 0f ? -1 : 0);
		int page = m_Page + step;
		if (page < 0 || page > LastPage)
		{
			step = 0;
		}
		if (step != 0 && step != m_ScrollStep)
		{
			FillHolder(1, page);
		}
		m_ScrollStep = step;
		PlaceHolders(offset, step);
	}

	/// <summary>
	/// The click adapter items are given: passes the clicked item's button on to the caller.
	/// </summary>
	void OnItemClicked(GameObject src)
	{
		if (m_Properties.btnClickedCallback != null)
		{
			m_Properties.btnClickedCallback(src);
		}
	}
}
