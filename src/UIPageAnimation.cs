/// <summary>
/// A part of a page that plays its own enter and leave transition and reports the end through a
/// UIPageEventHandler.
/// </summary>
public interface UIPageAnimation
{
	void StartFunction(UIPageEventHandler fn, float durationTime);
	void LeaveFunction(UIPageEventHandler fn, float durationTime);
	void LeaveFunction(UIPageEventHandler fn);
}
