/// <summary>
/// Called when a UIPageAnimation has finished its transition; page is the part that finished, or
/// null when the caller has none to pass.
/// </summary>
public delegate void UIPageEventHandler(UIPageAnimation page);
